/*
 * Describes a way to pay and how it behaves in a sale: whether it uses a pin pad, can be combined
 * or refunded, is tied to a customer, and how it is booked. The full constructor chains to the
 * parameterless one and then overwrites the defaults. The static factories build six fixed types,
 * Cash, PinPad, Voucher, Invoice, OnAccount and LoyaltyCard, each with its id constant, and
 * GetPaymentTypes gathers them.
 */
namespace Alvono.SaleModel
{
	using System;
	using System.Collections.Generic;
	using Alvono.Base.Base.Enums;
	using Alvono.Base.Common.Enums;


	public class PaymentType
	{
		public int Id { get; set; }

		public PaymentTypeCategory PaymentTypeCategory { get; set; }

		public string Name { get; set; }

		public string DisplayName { get; set; }

		public bool PayWithPinPad { get; set; }

		public bool CanCombine { get; set; } = true;

		public Base.PosTicket.Enums.TicketTypeEnum BookAs { get; set; } = Base.PosTicket.Enums.TicketTypeEnum.Sale;

		public bool IsRefundable { get; set; } = true;

		public bool CanRefund { get; set; } = true;

		public bool IsActive { get; set; } = true;

		public bool IsForCustomer { get; set; } = false;

		public string Symbol { get; set; } = "";
		public int CurrencyId { get; set; }
		public string CurrencyISO { get; set; }

		/// <summary>
		/// True only when Symbol is neither null nor empty; among the factories only Cash gives a
		/// symbol, so it is the only one for which this returns true.
		/// </summary>
		public bool SymbolIsVisible
		{
			get
			{
				return !string.IsNullOrEmpty(Symbol);
			}
		}

		public EftProviderType EftProviderType { get; set; }

		public string EftConfiguration { get; set; }

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public FontIconEnum Icon { get; set; }

		public PaymentType()
		{
		}

		/// <summary>
		/// These ids are what the factories below assign, so code can compare Id against them
		/// without building an instance.
		/// </summary>
		public const int CashId = 1;
		public const int PinPadId = 2;
		public const int FoodTicketsId = 3;
		public const int InvoiceId = 5;
		public const int OnAccountId = 6;
		public const int LoyaltyCardId = 7;

		/// <summary>
		/// IsRefundable, CurrencyId and CurrencyISO are not parameters, so they keep their
		/// defaults: true, 0 and null.
		/// </summary>
		public PaymentType(
			int id,
			string name,
			PaymentTypeCategory paymentTypeCategory,
			bool payWithPinPad = false,
			Func<string, string> toLocalize = null,
			FontIconEnum icon = FontIconEnum.None,
			bool canCombine = true,
			Base.PosTicket.Enums.TicketTypeEnum bookAs = Base.PosTicket.Enums.TicketTypeEnum.Sale,
			bool canRefund = true,
			bool isForCustomer = false,
			string symbol = "",
			EftProviderType eftProviderType = EftProviderType.None,
			string eftConfiguration = null)
			: this()
		{
			this.Id = id;
			this.PaymentTypeCategory = paymentTypeCategory;
			this.PayWithPinPad = payWithPinPad;
			// DisplayName starts as the raw name so it is never left unset when no localizer is
			// given.
			this.Name = this.DisplayName = name;

			if (toLocalize != null)
			{
				// The localizer receives Name, not the display text; for example LoyaltyCard
				// passes "BurnPoints" in, and without a localizer DisplayName stays "BurnPoints".
				this.DisplayName = toLocalize(Name);
			}

			this.Icon = icon;
			this.CanCombine = canCombine;
			this.BookAs = bookAs;
			this.CanRefund = canRefund;
			this.IsForCustomer = isForCustomer;
			this.Symbol = symbol;
			this.EftProviderType = eftProviderType;
			this.EftConfiguration = eftConfiguration;
		}

		public static PaymentType Cash(Func<string, string> toLocalize = null)
		{
			return new PaymentType(
				id: PaymentType.CashId,
				name: "Cash",
				paymentTypeCategory: PaymentTypeCategory.Cash,
				toLocalize: toLocalize,
				icon: FontIconEnum.Attach_money,
				symbol: "€");
		}

		public static PaymentType PinPad(Func<string, string> toLocalize = null)
		{
			return new PaymentType(
				id: PaymentType.PinPadId,
				name: "PinPad",
				paymentTypeCategory: PaymentTypeCategory.Eft,
				payWithPinPad: true,
				toLocalize: toLocalize,
				icon: FontIconEnum.CreditCard);

		}

		public static PaymentType Voucher(Func<string, string> toLocalize = null)
		{
			// Canrefund false makes this the only factory type that cannot refund.
			return new PaymentType(PaymentType.FoodTicketsId, "FoodTickets", PaymentTypeCategory.Voucher, toLocalize: toLocalize, icon: FontIconEnum.Filter_none, canRefund: false);
		}

		public static PaymentType Invoice(Func<string, string> toLocalize = null)
		{
			return new PaymentType(PaymentType.InvoiceId, "Invoice", PaymentTypeCategory.Other, false, toLocalize: toLocalize, icon: FontIconEnum.Check, canCombine: false);
		}

		public static PaymentType OnAccount(Func<string, string> toLocalize = null)
		{
			// Like Invoice it cannot be combined with other payments, and it is the only factory
			// type marked IsForCustomer.
			return new PaymentType(PaymentType.OnAccountId, "OnAccount", PaymentTypeCategory.Other, false, toLocalize: toLocalize, icon: FontIconEnum.Check, canCombine: false, isForCustomer: true);
		}

		public static PaymentType LoyaltyCard(Func<string, string> toLocalize = null)
		{
			return new PaymentType(PaymentType.LoyaltyCardId, "BurnPoints", PaymentTypeCategory.Loyalty, toLocalize: toLocalize, icon: FontIconEnum.Loyalty);
		}

		public override string ToString() => DisplayName;

		/// <summary>
		/// Builds six new instances on every call, in the fixed order Cash, PinPad, Voucher,
		/// Invoice, OnAccount, LoyaltyCard, so changing one does not affect lists returned earlier.
		/// </summary>
		public static IList<PaymentType> GetPaymentTypes(Func<string, string> toLocalize = null)
		{
			IList<PaymentType> paymentTypes = new List<PaymentType>() {
				PaymentType.Cash(toLocalize),
				PaymentType.PinPad(toLocalize),
				PaymentType.Voucher(toLocalize),
				PaymentType.Invoice(toLocalize),
				PaymentType.OnAccount(toLocalize),
				PaymentType.LoyaltyCard(toLocalize)
			};

			return paymentTypes;
		}
	}
}
