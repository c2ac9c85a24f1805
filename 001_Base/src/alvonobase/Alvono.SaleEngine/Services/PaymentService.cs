/*
 * Adds one payment to a sale and recomputes whether the sale is finished. A payment is added only
 * while TotalPaid differs from TotalAmount; once they are equal, later calls add nothing and leave
 * IsFinished true. Adding a payment also sets the ticket type from the payment type's BookAs
 * value.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class PaymentService
    {

        public static void Pay(Sale sale, Decimal paid, Decimal currencyPaid, PaymentType paymentType, String remark = null, List<PrintLineBase> eftPrintLines = null,
                                Boolean eftSignatureRequierd = false, String eftTransactionIdentifier = null, String cardName = null, String originalCardName = null,
                                String eftResultData = null, EftProviderType eftProviderType = EftProviderType.None, String terminalID = null, Decimal? burnedPoints = null, String barcode = null, int? customerId = null, long? schemaId = null)
        {
            if (sale.TotalPaid != sale.TotalAmount)
            {
                sale.Payments.Add(new Payment
                {
                    PaymentType = paymentType,
                    Amount = paid,
                    Remark = remark ?? String.Empty,
                    EftPrintLines = eftPrintLines,
                    EftSignatureRequired = eftSignatureRequierd,
                    CurrencyAmount = currencyPaid,
                    EftTransactionIdentifier = eftTransactionIdentifier,
                    CardName = originalCardName,
                    MappedCardName = cardName,
                    PaymentResultData = eftResultData,
                    ProviderType = eftProviderType == EftProviderType.None ? (int?)null : (int)eftProviderType,
                    TerminalId = terminalID,
                    BurnedPoints = burnedPoints,
                    LoyaltyCardBarcode = barcode,
                    CustomerId = customerId,
                    SchemaId = schemaId
                });

                sale.TicketTypeEnum = paymentType.BookAs;
            }

            // IsFinished needs an exact match. With a total of 10, paying 6 then 4 finishes the
            // sale, while paying 6 then 5 gives 11, which leaves it unfinished and still open to
            // further payments.
            sale.IsFinished = sale.TotalPaid == sale.TotalAmount;
        }
    }
}
