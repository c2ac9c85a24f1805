/*
 * Holds a gift card payment on a ticket and turns it into receipt print lines. GetPrintLines
 * always emits a row with the card name, optional points and the amount. It then adds a balance
 * line, a masked card number and a transaction reference, each only when its data is present.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;
using System.Collections.Generic;

namespace Alvono.Base.Base.PosTicket
{
    public class PosTicketPaymentGift : PosTicketPayment
    {
        public string CampainCode { get; set; } = string.Empty;

        public string CardIssuer { get; set; }

        public string Cardname { get; set; }

        public string Cardnumber { get; set; }

        public string TransactionReference { get; set; }

        public decimal? NewBalance { get; set; }

        public string Message { get; set; }

        public string Provider { get; set; }

        public decimal? PointsUsed { get; set; }

        public bool PointsIsDecimal { get; set; }

        public string OptionalReference { get; set; }

        public bool IsTresholdGiftcard { get; set; }

        public bool Cancelled { get; set; }


        public PosTicketPaymentGift() : base(Alvono.Base.PosTicket.Enums.TicketObjectTypes.PaymenteGift, "PaymenteGift")
        {

        }

        /// <summary>
        /// Lines come out in a fixed order: card row, balance, masked number, reference.
        /// receiptInfo is only used to translate the balance label.
        /// </summary>
        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var lines = new List<Alvono.Base.PrintObjects.PrintLineBase>();

            var line3 = new Alvono.Base.PrintObjects.PrintLineText()
            {
                Left = new Alvono.Base.PrintObjects.PrintObject() { Text = Cardname }
            };

            // Points get two decimals when PointsIsDecimal is set, otherwise none, e.g. 12.4
            // prints as 12.40 or 12.
            if (PointsUsed.HasValue)
                line3.Center = new Alvono.Base.PrintObjects.PrintObject() { Text = PointsIsDecimal ? PointsUsed.Value.ToString("0.00") : PointsUsed.Value.ToString("0") };

            line3.Right = new Alvono.Base.PrintObjects.PrintObject() { Text = Amount.ToString("0.00") };

            lines.Add(line3);

            // The "#0.00" format keeps a leading zero, e.g. 0.5 prints as 0.50; threshold gift
            // cards never print this line.
            if (NewBalance.HasValue && !IsTresholdGiftcard)
                lines.Add(Alvono.Base.PrintObjects.PrintLineText.CreateLeftRight(receiptInfo.Translate("NewBalance"), NewBalance.Value.ToString("#0.00")));

            // Numbers of five characters or fewer print nothing. From 6 to 10 characters only the
            // last four show, e.g. 12345678 gives ****5678. From 11 on, the first and last four
            // show, e.g. 12345678901 gives 1234****8901.
            if (!string.IsNullOrEmpty(Cardnumber) && Cardnumber.Length > 5)
            {
                if (Cardnumber.Length < 11)
                    lines.Add(Alvono.Base.PrintObjects.PrintLineText.CreateLeft("****" + Cardnumber.Substring(Cardnumber.Length - 4, 4)));
                else
                    lines.Add(Alvono.Base.PrintObjects.PrintLineText.CreateLeft(Cardnumber.Substring(0, 4) + "****" + Cardnumber.Substring(Cardnumber.Length - 4, 4)));
            }

            if (!string.IsNullOrEmpty(TransactionReference))
                lines.Add(Alvono.Base.PrintObjects.PrintLineText.CreateLeft("Ref: " + TransactionReference));

            return lines;
        }
    }
}
