/*
 * A cash payment ticket object that prints as one row. The currency goes on the left, followed by
 * the foreign amount when it differs from the receipt currency, and the amount goes on the right.
 */
using Alvono.Base.PosTicket.Enums;
using System.Collections.Generic;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Payment done with the Cash Register
    /// </summary>
    public class PosTicketCashPayment : PosTicketPayment
    {
        public PosTicketCashPayment() : base(TicketObjectTypes.CashPayment, "CashPayment")
        {
        }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>()
            {
                new PrintLineText
                {
                    // With Currency "EUR" and receipt currency "USD", CurrencyAmount 12.5 prints
                    // "EUR 12.50". When the two match, only "EUR " is left, trailing space
                    // included. Both numbers use the current culture's decimal mark.
                    Left = new PrintObject
                    {
                        Text = $"{Currency} {(Currency != receiptInfo.CurrencyShortName ? CurrencyAmount.ToString("0.00") : string.Empty)}"
                    },
                    Right = new PrintObject
                    {
                        Text = Amount.ToString("0.00")
                    }
                }
            };
        }
    }
}
