/*
 * The payments on a ticket. PosTicketPayment holds the amount in the main currency, plus the
 * amount and code of the currency actually paid. Each subclass fixes its own object type and name
 * through the base constructor and overrides GetPrintLines with its receipt lines. The printed
 * amount is always Amount, formatted "0.00" in the current culture, never CurrencyAmount.
 */
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Newtonsoft.Json;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// A payment on the ticket: amount in the main currency, and the amount and ISO code of the currency paid in.
    /// </summary>
    public class PosTicketPayment : PosTicketObject
    {
        /// <summary>
        /// Subclasses pass their own type and name; there is no parameterless constructor here.
        /// </summary>
        public PosTicketPayment(TicketObjectTypes objectType, string objectName) : base(objectType, objectName)
        {
        }

        /// <summary>
        /// Amount is in the main currency; CurrencyAmount is what was paid in Currency. For a
        /// payment in the main currency they can be equal.
        /// </summary>
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public decimal CurrencyAmount { get; set; }
        public string Remark { get; set; }
    }

    public class PosTicketEftPayment : PosTicketPayment
    {
        public PosTicketEftPayment() : base(TicketObjectTypes.EftPayment, "EftPayment")
        {
        }

        public bool Successful { get; set; }
        public string CardName { get; set; }
        public string FullCardName { get; set; }
        public bool SignatureRequired { get; set; }
        public string EftTransactionIdentifier { get; set; }
        public string EftResultData { get; set; }
        public int ProviderType { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// TypeNameHandling.Auto writes a $type for each element whose runtime type differs from
        /// PrintLineBase. That lets subclasses such as PrintLineText come back as themselves when
        /// deserialized.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<PrintLineBase> TicketPrintLines { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // The card name when there is one, else the translated "EFT" label, with the amount on
            // the right.
            var lines = new List<PrintLineBase> { PrintLineText.CreateLeftRight(string.IsNullOrEmpty(CardName) ? receiptInfo.Translate("EFT") : CardName, Amount.ToString("0.00")) };
            // Two empty lines leave room to sign above the signature line.
            if (SignatureRequired)
            {
                lines.Add(new PrintLineEmpty(2));
                lines.Add(PrintLineText.CreateLeft($"{receiptInfo.Translate("Signature")}: ____________________"));
            }
            return lines;
        }
    }

    public class PosTicketFoodTicketPayment : PosTicketPayment
    {
        public PosTicketFoodTicketPayment() : base(TicketObjectTypes.FoodTicketPayment, "FoodTicketPayment")
        {
        }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase> { PrintLineText.CreateLeftRight(receiptInfo.Translate("FoodTickets"), Amount.ToString("0.00")) };
        }
    }

    public class PosTicketInvoicePayment : PosTicketPayment
    {
        public PosTicketInvoicePayment() : base(TicketObjectTypes.InvoicePayment, "InvoicePayment")
        {
        }

        /// <summary>
        /// Shortcut that sets the three fields shown on an on-account payment; Currency and
        /// CurrencyAmount stay unset.
        /// </summary>
        public PosTicketInvoicePayment(string invoiceNumber, decimal amount, string remark) : this()
        {
            InvoiceNumber = invoiceNumber;
            Amount = amount;
            Remark = remark;
        }

        public string InvoiceNumber { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase> { PrintLineText.CreateLeftRight($"{receiptInfo.Translate("OnAccount")} {InvoiceNumber}", Amount.ToString("0.00")) };
        }
    }

    public class PosLoyaltyCardPayment : PosTicketPayment
    {
        public PosLoyaltyCardPayment() : base(TicketObjectTypes.LoyaltyCard, "LoyaltyCardPayment")
        {
        }

        public decimal BurnedPoints { get; set; }
        public string Barcode { get; set; }
        public int CustomerId { get; set; }
        public long SchemaId { get; set; }

        /// <summary>
        /// Points use "0.##": 12.50 prints "12.5", and 12.345 rounds to "12.35".
        /// </summary>
        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>
            {
                PrintLineText.CreateLeftRight(receiptInfo.Translate("LoyaltyCard"), Amount.ToString("0.00")),
                PrintLineText.CreateLeftRight($"  {receiptInfo.Translate("BurnedPoints")}", BurnedPoints.ToString("0.##"))
            };
        }
    }
}
