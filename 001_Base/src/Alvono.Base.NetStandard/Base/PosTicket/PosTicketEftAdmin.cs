/*
 * Represents an EFT terminal administrative event, such as a sign-on, sign-off, test sale or
 * failed transaction, as a ticket object and turns it into receipt lines. The constructor fills
 * the card and result fields. GetPrintLines builds a centered title from EftAdminType, adds a
 * translated failure notice through ReceiptInfo.Translate when Successful is false, and then
 * appends the caller-supplied PrintLines unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.PosTicket
{
    public class PosTicketEftAdmin : PosTicketObject
    {
        public PosTicketEftAdmin() : base(TicketObjectTypes.EftAdmin, "EftAdmin")
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor so the ticket object type is set before the
        /// fields. CurrencyAmount is forced to 0, and CardId and Efticket are not set here.
        /// </summary>
        public PosTicketEftAdmin(string cardInfo, string expiry, string cardName, List<PrintLineBase> printLines, bool successful, double amount, EftAdminTypes adminType, int errorCode) : this()
        {
            EftAdminType = adminType;
            CardInfo = cardInfo;
            CardName = cardName;
            PrintLines = printLines;
            CardExpiry = expiry;
            Successful = successful;
            Amount = amount;
            CurrencyAmount = 0;
            ErrorCode = errorCode;
        }

        public string CardName { get; set; }
        public List<PrintLineBase> PrintLines { get; set; }
        public string CardInfo { get; set; }
        public int CardId { get; set; }
        public string CardExpiry { get; set; }
        public bool Successful { get; set; }
        public double Amount { get; set; }
        public double CurrencyAmount { get; set; }
        public string[] Efticket { get; set; }

        public int ErrorCode { get; set; }

        public EftAdminTypes EftAdminType { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            var result = new List<PrintLineBase>();

            // Unknown, LastEftTicket and any unlisted value fall to the "EFT ADMIN" title. A
            // failed transaction still gets the "EFT TRANSACTION" title; whether the receipt shows
            // a failure depends only on Successful.
            switch (EftAdminType)
            {
                case EftAdminTypes.FailedTransaction:
                    result.Add(PrintLineText.CreateCenter("EFT TRANSACTION"));
                    break;
                case EftAdminTypes.TestSale:
                    result.Add(PrintLineText.CreateCenter("TEST TRANSACTION"));
                    break;
                case EftAdminTypes.SignOff:
                    result.Add(PrintLineText.CreateCenter("SIGN OFF"));
                    break;
                case EftAdminTypes.SignOn:
                    result.Add(PrintLineText.CreateCenter("SIGN ON"));
                    break;
                default:
                    result.Add(PrintLineText.CreateCenter("EFT ADMIN"));
                    break;
            }

            // Example: a failed sign-on with Lang "nl" yields "SIGN ON", then "MISLUKT", then the
            // terminal's own lines.
            if (!Successful) result.Add(PrintLineText.CreateCenter(receiptInfo.Translate("FailedEft")));

            // Null or empty PrintLines add nothing, so the result then has one or two lines.
            if (PrintLines?.Any() == true) result.AddRange(PrintLines);
            return result;
        }

        /// <summary>
        /// A default-initialised EftAdminType is Unknown (0), so an object built with the
        /// parameterless constructor prints "EFT ADMIN".
        /// </summary>
        public enum EftAdminTypes
        {
            Unknown = 0,
            FailedTransaction = 1,
            SignOn = 2,
            SignOff = 3,
            TestSale = 4,
            LastEftTicket = 5,
        }
    }
}
