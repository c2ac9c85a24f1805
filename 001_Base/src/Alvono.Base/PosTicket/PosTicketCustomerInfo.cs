/*
 * Ticket objects for the customer attached to a ticket and for a custom payment method, both
 * derived from PosTicketPayment with their own TicketObjectTypes value and name. The customer
 * object carries contact, tax and address data and prints as one receipt line.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Base.Utils.ReceiptObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Customer of the ticket
    /// </summary>
    public class PosTicketCustomerInfo : PosTicketPayment
    {
        public int? CustomerId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Number { get; set; }
        public string TaxId { get; set; }
        public string VatRegistrationNumber { get; set; }
        public string BusinessId { get; set; }
        public string Phone { get; set; }
        public string Website { get; set; }
        public bool SendAsEmail { get; set; }
        public int? PriceLineId { get; set; }

        // Address
        public String Streetname { get; set; }

        public String HouseNumber { get; set; }

        public String ZipCode { get; set; }

        public String City { get; set; }

        public String Country { get; set; }

        public String CountryISO { get; set; }

        public bool AllowedPayByInvoice { get; set; }

        public string ContactPerson { get; set; }

        public PosTicketCustomerInfo() : base(TicketObjectTypes.CustomerInfo, "CustomerInfo")
        {
        }

        /// <summary>
        /// Returns one two-slot line, with the "Customer" label passed through
        /// receiptInfo.Translate on the left and Name on the right. PrintLineText.Print then splits
        /// the width between the two texts according to their measured widths.
        /// </summary>
        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>
            {
                new PrintLineText
                {
                    Left = new PrintObject
                    {
                        Text = receiptInfo.Translate("Customer")
                    },
                    Right = new PrintObject
                    {
                        Text = Name
                    }
                }
            };
        }
    }

    /// <summary>
    /// Identifies a custom payment method by Id, Name and DisplayName. It adds no GetPrintLines
    /// override of its own.
    /// </summary>
    public class PosTicketCustomPayment : PosTicketPayment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }

        public PosTicketCustomPayment() : base(TicketObjectTypes.CustomPayment, "CustomPayment")
        {
        }
    }
}
