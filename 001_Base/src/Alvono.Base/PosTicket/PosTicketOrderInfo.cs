/*
 * The order a ticket paid for or picked up, and the flight a sale belongs to. Both are ticket
 * objects passed to PosTicketObject with their own type and name. The order info holds the amount,
 * reseller and per-rate tax, plus one BarcodeInfo per ticket in the order. Only the flight info
 * overrides GetPrintLines, adding one line with flight and route.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// An (online or offline) order paid or picked up with this ticket, with the barcodes of its tickets.
    /// </summary>
    public class PosTicketOrderInfo : PosTicketObject
    {
        public PosTicketOrderInfo() : base(TicketObjectTypes.TicketingOrder, "OrderInfo")
        {
        }

        public string OrderReference { get; set; }
        public string OrderBarcode { get; set; }
        public decimal OrderAmount { get; set; }
        /// <summary>
        /// JsonIgnore keeps this alias out of the JSON, so the amount is written once, under
        /// OrderAmount. Setting either property changes the same value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal TotalAmount { get => OrderAmount; set => OrderAmount = value; } // the name 007's order services set it under
        public bool IsOfflineOrder { get; set; }
        public bool IsPrepayment { get; set; }
        public string ResellerId { get; set; }
        public string ResellerName { get; set; }
        public int? OrderId { get; set; }
        /// <summary>
        /// Both lists start empty, so callers can add without a null check.
        /// </summary>
        public List<PosTicketTaxInfo> TaxInfo { get; set; } = new List<PosTicketTaxInfo>();
        public List<BarcodeInfo> Barcodes { get; set; } = new List<BarcodeInfo>();

        /// <summary>
        /// One printed ticket of the order: its barcode with the item, price and validity that go
        /// with it.
        /// </summary>
        public class BarcodeInfo
        {
            public string Barcode { get; set; }
            public string ItemDescription { get; set; }
            public string VariantDescription { get; set; }
            public decimal Price { get; set; }
            public DateTime? Timeslot { get; set; }
            public string ItemNumber { get; set; }
            public string PrintTicketInfo { get; set; }
            public int? ValidTimeInMinutes { get; set; }
            public bool IsOpenTicket { get; set; }
        }
    }

    public class PosTicketFlightInfo : PosTicketObject
    {
        public PosTicketFlightInfo() : base(TicketObjectTypes.FlightInfo, "FlightInfo")
        {
        }

        public string FlightPrefix { get; set; }
        public string FlightNumber { get; set; }
        public string OperatorPrefix { get; set; }
        public string OperatorNumber { get; set; }
        public string DepartureCode { get; set; }
        public string DestinationCode { get; set; }
        public string FinalDestinationCode { get; set; }
        public string TransitCode { get; set; }
        public string Destination { get; set; }
        public string Route { get; set; }
        public string Gate { get; set; }
        public string GateNumber { get; set; }
        public DateTime? DepartureDate { get; set; }
        public DateTime? DepartureDateTime { get; set; }
        public string BoardingcardHash { get; set; }
        public bool IsEu { get; set; }
        public bool ArrivalSale { get; set; }
        public bool Scanned { get; set; }
        public bool Entered { get; set; }
        public bool Cancelled { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // Gives "AB123" on the left and "BRU-MAD dd/MM/yyyy" on the right. '/' in a .NET
            // custom date format prints the current culture's date separator. A null DepartureDate
            // leaves the route with a trailing space.
            return new List<PrintLineBase> { PrintLineText.CreateLeftRight($"{FlightPrefix}{FlightNumber}", $"{DepartureCode}-{DestinationCode} {DepartureDate:dd/MM/yyyy}") };
        }
    }
}
