/*
 * Records one tender applied to a sale: the amount, the chosen PaymentType, and details filled in
 * by a card terminal or a loyalty redemption. Each property routes its setter through the
 * inherited SetProperty helper. A new instance starts marked successful, with an empty remark and
 * its own fresh Guid, while the terminal, loyalty and customer fields stay null until a caller
 * sets them.
 */
namespace Alvono.SaleModel
{
	using System;
	using System.Collections.Generic;
	using Alvono.Base;
	using Alvono.Base.PosTicket.Enums;
	using Alvono.Base.PrintObjects;


	public class Payment : Bindable
	{
		private decimal amount;
		public decimal Amount { get => amount; set => this.SetProperty(ref amount, value); }

		private decimal currencyAmount;
		public decimal CurrencyAmount { get => currencyAmount; set => this.SetProperty(ref currencyAmount, value); }

		private PaymentType paymentType;
		public PaymentType PaymentType { get => paymentType; set => this.SetProperty(ref paymentType, value); }
		
		/// <summary>
		/// Starts true, so a payment counts as successful unless code later sets it false.
		/// </summary>
		private bool isSuccess = true;
		public bool IsSuccess { get => isSuccess; set => this.SetProperty(ref isSuccess, value); }

		/// <summary>
		/// Defaults to an empty string rather than null, so reading Remark on a fresh payment gives
		/// "".
		/// </summary>
		private string remark = string.Empty;
		public string Remark { get => remark; set => this.SetProperty(ref remark, value); }

		/// <summary>
		/// Null until assigned, so callers must check before iterating.
		/// </summary>
		private List<PrintLineBase> eftPrintLines;
		public List<PrintLineBase> EftPrintLines { get => eftPrintLines; set => this.SetProperty(ref eftPrintLines, value); }

		private bool eftSignatureRequired;
		public bool EftSignatureRequired { get => eftSignatureRequired; set => this.SetProperty(ref eftSignatureRequired, value); }

		private string eftTransactionIdentifier;
		public string EftTransactionIdentifier { get => eftTransactionIdentifier; set => this.SetProperty(ref eftTransactionIdentifier, value); }

		private string cardName;
		public string CardName { get => cardName; set => this.SetProperty(ref cardName, value); }

		private string mappedCardName;
		public string MappedCardName { get => mappedCardName; set => this.SetProperty(ref mappedCardName, value); }

		private string paymentResultData;
		public string PaymentResultData { get => paymentResultData; set => this.SetProperty(ref paymentResultData, value); }

		private int? providerType;
		public int? ProviderType { get => providerType; set => this.SetProperty(ref providerType, value); }

		private string terminalId;
		public string TerminalId { get => terminalId; set => this.SetProperty(ref terminalId, value); }

		/// <summary>
		/// Each instance gets its own value when it is created; the setter lets a caller replace it
		/// with a stored value.
		/// </summary>
		private Guid guid = Guid.NewGuid();
		public Guid Guid { get => guid; set => this.SetProperty(ref guid, value); }

		private decimal? burnedPoints;
		public decimal? BurnedPoints { get => burnedPoints; set => this.SetProperty(ref burnedPoints, value); }

		private string loyaltyCardBarcode;
		public string LoyaltyCardBarcode { get => loyaltyCardBarcode; set => this.SetProperty(ref loyaltyCardBarcode, value); }

		private int? customerId;
		public int? CustomerId { get => customerId; set => this.SetProperty(ref customerId, value); }

		private long? schemaId;
		public long? SchemaId { get => schemaId; set => this.SetProperty(ref schemaId, value); }
	}
}
