/*
 * Represents a loyalty card attached to a ticket and renders it as a short receipt block. The
 * constructors build on each other. The two-argument one sets the code and name, blanks the text
 * fields and turns on PrintOnReceipt. The five-argument one adds item, amount and discount totals
 * on top. GetPrintLines emits the card name, the first commercial text and a blank line.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.PosTicket
{
    public class PosTicketLoyaltyCard : PosTicketObject
    {
        /// <summary>
        /// Leaves every string null and PrintOnReceipt false, unlike the other two constructors.
        /// </summary>
        public PosTicketLoyaltyCard() : base(TicketObjectTypes.LoyaltyCard, TicketObjectTypes.LoyaltyCard.ToString())
        {
        }
        public PosTicketLoyaltyCard(string cardcode, string cardname) : base(TicketObjectTypes.LoyaltyCard, TicketObjectTypes.LoyaltyCard.ToString())
        {
            CardCode = cardcode;
            CardName = cardname;
            // EmailAddress, Barcode, CardStatus and the point fields are not set by any
            // constructor and keep their defaults.
            CardNumber = string.Empty;
            ReceiptText1 = string.Empty;
            CommercialText1 = string.Empty;
            CommercialText2 = string.Empty;
            CommercialText3 = string.Empty;
            PrintOnReceipt = true;
            CustomerName = string.Empty;
        }

        public PosTicketLoyaltyCard(string cardcode, string cardname, int Items, double Amount, double Discount) : this(cardcode, cardname)
        {
            TotalItems = Items;
            TotalAmount = Amount;
            TotalDiscount = Discount;
        }

        public string CardCode { get; set; }
        public string CardNumber { get; set; }
        public string CardName { get; set; }
        public string CustomerName { get; set; }
        public string CommercialText1 { get; set; }
        public string CommercialText2 { get; set; }
        public string CommercialText3 { get; set; }
        public string ReceiptText1 { get; set; }
        public int TotalItems { get; set; }
        public double TotalAmount { get; set; }
        public double TotalDiscount { get; set; }
        public bool PrintOnReceipt { get; set; }
        public string EmailAddress { get; set; }
        public string Barcode { get; set; }
        public int CardStatus { get; set; }
        public decimal? PointsEarned { get; set; }
        public decimal? PointsBurned { get; set; }

        /// <summary>
        /// Always returns exactly three lines, whatever the values of PrintOnReceipt or
        /// receiptInfo. A null CardName or CommercialText1 is passed through as that line's text.
        /// </summary>
        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>()
            {
                new PrintLineText()
                {
                    Center = new PrintObject() { Text = CardName },
                },

                new PrintLineText()
                {
                    Center = new PrintObject() { Text =  CommercialText1 },
                },

                new PrintLineEmpty(1)
            };
        }

        public override string ToString()
        {
            // A null name or number is shown as marker text, while a null CardCode formats as an
            // empty string.
            return string.Format("PosTicketLoyaltyCard2 {0} {1} {2}", CardCode, CardName ?? "name = null", CardNumber ?? "number = null");
        }
    }
}
