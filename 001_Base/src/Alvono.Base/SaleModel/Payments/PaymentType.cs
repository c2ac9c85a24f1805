/*
 * Describes a payment method a sale can be paid with: its category, naming, refund and combination
 * rules, customer requirements and EFT settings. The full constructor chains to the parameterless
 * one and fills the main settings; the remaining properties are set afterwards by object
 * initializers or callers. Static factories build the built-in methods under fixed ids, and
 * GetPaymentTypes returns a new list of new instances on every call.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket.Enums;
using System;
using System.Collections.Generic;

namespace Alvono.SaleModel
{
    public class PaymentType
    {
        public PaymentType()
        {
        }

        public PaymentType(
            int id,
            string name,
            PaymentTypeCategory paymentTypeCategory,
            Func<string, string> toLocalize = null,
            FontIconEnum icon = FontIconEnum.None,
            bool canCombine = true,
            TicketTypeEnum bookAs = TicketTypeEnum.Sale,
            bool canRefund = true,
            string symbol = "",
            EftProviderType eftProviderType = Base.Common.Enums.EftProviderType.None,
            string eftConfiguration = null)
            : this()
        {
            Id = id;
            PaymentTypeCategory = paymentTypeCategory;
            // Name keeps the untranslated key and DisplayName starts as a copy of it. When
            // toLocalize is given, DisplayName becomes toLocalize(Name), so a translator mapping
            // "Cash" to "Kontant" leaves Name "Cash" and DisplayName "Kontant".
            Name = DisplayName = name;
            if (toLocalize != null)
            {
                DisplayName = toLocalize(Name);
            }
            Icon = icon;
            CanCombine = canCombine;
            BookAs = bookAs;
            CanRefund = canRefund;
            Symbol = symbol;
            // The parameter defaults to EftProviderType.None, so constructor-built types hold
            // None, whereas the parameterless constructor leaves this nullable property null.
            EftProviderType = eftProviderType;
            EftConfiguration = eftConfiguration;
        }

        public int Id { get; set; }

        public PaymentTypeCategory PaymentTypeCategory { get; set; }

        public string Name { get; set; }

        public Guid Guid { get; set; }

        public string DisplayName { get; set; }

        public bool CanReverse { get; set; }

        public bool OpenDrawer { get; set; }

        public bool OpenDrawerRefund { get; set; }

        public string Symbol { get; set; }

        public int CurrencyId { get; set; }

        public string CurrencyISO { get; set; }

        public EftProviderType? EftProviderType { get; set; }

        public string EftConfiguration { get; set; }

        public bool IsFixedAmount
        {
            // A FixedAmount of zero still has a value, so it counts as fixed.
            get { return FixedAmount.HasValue; }
        }

        public bool PayWithPinPad
        {
            // True only for the Eft category; among the factories, only PinPad has that category.
            get { return PaymentTypeCategory == PaymentTypeCategory.Eft; }
        }

        public bool IsForCustomer
        {
            // IsForCustomer and NeedLoyaltyCard read the same CustomerMode value, so at most one
            // of them is true.
            get { return CustomerMode == CustomerModeEnum.CustomerNeeded; }
        }

        public bool NeedLoyaltyCard
        {
            get
            {
                return CustomerMode == CustomerModeEnum.LoyaltyCardNeeded;
            }
        }

        public int CompanyId { get; set; }

        public string Number { get; set; }

        public int MenuOrder { get; set; }

        public bool CanCombine { get; set; } = true;

        public TicketTypeEnum BookAs { get; set; } = TicketTypeEnum.Sale;

        /// <summary>
        /// IsRefundable and CanRefund are separate. The constructor sets only CanRefund, so Voucher
        /// ends with CanRefund false but IsRefundable still true.
        /// </summary>
        public bool IsRefundable { get; set; } = true;

        public bool CanRefund { get; set; } = true;

        public RefundModeEnum RefundMode { get; set; }

        public CustomerModeEnum CustomerMode { get; set; }

        public bool BurnPoints { get; set; }

        public decimal? FixedAmount { get; set; }

        public AskRemarkModeEnum AskRemarkMode { get; set; }

        public string AskRemarkComment { get; set; }

        public bool IsActive { get; set; } = true;

        public OptionsModeEnum OptionsMode { get; set; }

        public string OptionName { get; set; }

        public int? OptionId { get; set; }

        public string OptionNumber { get; set; }

        public FontIconEnum Icon { get; set; }

        public bool SymbolIsVisible
        {
            // A null or empty Symbol hides it; of the factories, only Cash passes a non-empty
            // symbol.
            get { return !String.IsNullOrEmpty (Symbol); }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Fixed ids that the factory methods below assign to the built-in payment types.
        /// </summary>
        public const int CashId = 1;
        public const int PinPadId = 2;
        public const int FoodTicketsId = 3;
        public const int InvoiceId = 5;
        public const int OnAccountId = 6;
        public const int LoyaltyCardId = 7;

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
                toLocalize: toLocalize,
                icon: FontIconEnum.CreditCard);
        }

        public static PaymentType Voucher(Func<string, string> toLocalize = null)
        {
            return new PaymentType(PaymentType.FoodTicketsId, "FoodTickets", PaymentTypeCategory.Voucher, toLocalize: toLocalize, icon: FontIconEnum.Filter_none, canRefund: false);
        }

        public static PaymentType Invoice(Func<string, string> toLocalize = null)
        {
            return new PaymentType(PaymentType.InvoiceId, "Invoice", PaymentTypeCategory.Other, toLocalize: toLocalize, icon: FontIconEnum.Check, canCombine: false);
        }

        public static PaymentType OnAccount(Func<string, string> toLocalize = null)
        {
            // The object initializer runs after the constructor and sets CustomerMode, which makes
            // IsForCustomer true for this type.
            return new PaymentType(PaymentType.OnAccountId, "OnAccount", PaymentTypeCategory.Other, toLocalize: toLocalize, icon: FontIconEnum.Check, canCombine: false)
            {
                CustomerMode = CustomerModeEnum.CustomerNeeded
            };
        }

        public static PaymentType LoyaltyCard(Func<string, string> toLocalize = null)
        {
            // Its Name key is "BurnPoints", and that key is what toLocalize receives; the
            // BurnPoints property is not set here and stays false.
            return new PaymentType(PaymentType.LoyaltyCardId, "BurnPoints", PaymentTypeCategory.Loyalty, toLocalize: toLocalize, icon: FontIconEnum.Loyalty);
        }

        public static IList<PaymentType> GetPaymentTypes(Func<string, string> toLocalize = null)
        {
            // Builds fresh instances in a fixed order on each call. Because Payment.PaymentType
            // compares by reference, an instance from one call never equals one from another.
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
