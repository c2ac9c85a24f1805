/*
 * Describes a request to an EFT payment provider. The full constructor fills amount, currency,
 * transaction id, ticket number, sale id and provider configuration and keeps the default Payment
 * type. The type-only constructor sets just the type with a zero amount and ticket, leaving the
 * strings null and SaleGuid empty, so requests built that way carry no sale data.
 */
using System;
using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.Models
{
    public class EftPaymentRequest
    {
        public EftPaymentType PaymentType { get; set; } = EftPaymentType.Payment;
        public decimal Amount { get; set; }
        public string CurrencyISOCode { get; set; }
        public string TransactionId { get; set; }
        public int TicketNumber { get; set; }
        public Guid SaleGuid { get; set; }
        public string Config { get; set; }
        
        public EftPaymentRequest(decimal amount, string currency, string transactionId, int ticketNumber, 
            Guid saleGuid, string config)
        {
            this.Amount = amount;
            this.CurrencyISOCode = currency;
            this.TransactionId = transactionId;
            this.TicketNumber = ticketNumber;
            this.SaleGuid = saleGuid;
            this.Config = config;
        }

        public EftPaymentRequest(EftPaymentType type)
        {
            this.PaymentType = type;
            this.Amount = decimal.Zero;
            this.TicketNumber = 0;
        }
    }
}
