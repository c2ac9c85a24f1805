/*
 * A sold, returned or refunded line of a ticket. Alongside it is the ticketing data a sold ticket
 * carries. The line holds item, variant, group, VAT and quantity data, with collections
 * initialized empty so callers can add to them at once. GetPrintLines builds the receipt block
 * from the description, quantity, price, discount, refund flag and remark. Ticketing details hang
 * on the line through TicketDetails, which has no default and can be null.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.SaleModel;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// A sold (returned, refunded) line of the ticket: the SaleLine as it is journaled.
    /// </summary>
    public class PosTicketItemSale : PosTicketObject
    {
        public PosTicketItemSale() : base(TicketObjectTypes.SaleItem, "SaleItem")
        {
        }

        public int ItemSaleId { get; set; }
        public int? RelatedItemSaleId { get; set; }
        public Guid Guid { get; set; }
        public DateTime Created { get; set; }
        public DateTime CreatedUtc { get; set; }
        public int CompanyId { get; set; }
        public long ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string Barcode { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string ItemDescription { get; set; }
        public ItemType ItemType { get; set; }
        public long? VariantId { get; set; }
        public string VariantCode { get; set; }
        public string VariantDescription { get; set; }
        public int ItemGroupId { get; set; }
        public long? ItemGroupNumber { get; set; }
        public int ItemSubGroupId { get; set; }
        public long? ItemSubgroupNumber { get; set; }
        public int? ProductBrandId { get; set; }
        public long? ItemBrandNumber { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public PosTicketUnitType UnitType { get; set; }
        public bool IsWeight { get; set; }
        public decimal Discount { get; set; }
        public bool HasDiscount { get; set; }
        public bool AlowDiscount { get; set; }
        /// <summary>
        /// Defaults to true: a line is refundable unless something clears it.
        /// </summary>
        public bool AllowRefund { get; set; } = true;
        public bool Returned { get; set; }
        public bool Refunded { get; set; }
        public int VatId { get; set; }
        public string VatGroupNumber { get; set; }
        public decimal VatPerc { get; set; }
        public decimal VatAmount { get; set; }
        public string Remark { get; set; }
        public decimal Content { get; set; }
        public string ContentType { get; set; }
        public bool SendToKitchenScreen { get; set; }
        /// <summary>
        /// The list properties below start empty rather than null, unless a caller assigns null.
        /// </summary>
        public List<SaleLineDetail> SaleLineDetails { get; set; } = new List<SaleLineDetail>();
        public List<SaleItemComponent> Components { get; set; } = new List<SaleItemComponent>();
        public PosTicketAttributes PosTicketAttributes { get; set; } = new PosTicketAttributes();
        public List<PosTicketFormData> FormData { get; set; } = new List<PosTicketFormData>();
        public List<List<PosTicketFormData>> FormDataPerUnit { get; set; } = new List<List<PosTicketFormData>>();
        public PosTicketTicketDetails TicketDetails { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // ItemDescription wins when it is not null; an empty ItemDescription is still used and
            // does not fall back.
            var description = ItemDescription ?? Description;
            // First line shows the line total, second the quantity and price. Qty 2.5 at 1.2 gives
            // "3.00" and "  2.5 x 1.20". The amounts use the current culture's separators.
            var lines = new List<PrintLineBase>
            {
                PrintLineText.CreateLeftRight(string.IsNullOrEmpty(VariantDescription) ? description : $"{description} {VariantDescription}", (Qty * Price).ToString("0.00")),
                PrintLineText.CreateLeft($"  {Qty:0.###} x {Price:0.00}")
            };
            // The discount is printed negated: Discount 0.50 prints "-0.50", and a negative
            // Discount prints positive.
            if (Discount != 0)
                lines.Add(PrintLineText.CreateLeftRight($"  {receiptInfo.Translate("Discount")}", (-Discount).ToString("0.00")));
            if (Refunded)
                lines.Add(PrintLineText.CreateLeft($"  {receiptInfo.Translate("Refunded")}"));
            if (!string.IsNullOrEmpty(Remark))
                lines.Add(PrintLineText.CreateLeft($"  {Remark}"));
            return lines;
        }
    }

    /// <summary>
    /// Ticketing data of a sold ticket (attraction, timeslot, validity, barcodes).
    /// </summary>
    public class PosTicketTicketDetails
    {
        public string AttractionCode { get; set; }
        public int? BarcodeSymbologyId { get; set; }
        public bool GenerateBarcode { get; set; }
        public bool IsOpenTicket { get; set; }
        public string KioskMemo { get; set; }
        public string Memo { get; set; }
        public bool ReservationNeeded { get; set; }
        public DateTime? Timeslot { get; set; }
        public int? TimeslotId { get; set; }
        public decimal? UnitCommission { get; set; }
        public int? ValidTimeInMinutes { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTill { get; set; }
        public int? VmrGroupId { get; set; }
        public int? BookingId { get; set; }
        public List<int> MealIds { get; set; } = new List<int>();
        public List<string> Barcodes { get; set; } = new List<string>();
        /// <summary>
        /// The ticketing data of a sold ticket below has no constructor. Its two lists start empty,
        /// and CanPrintTickets starts true.
        /// </summary>
        public bool CanPrintTickets { get; set; } = true; // false once the capacity of its booking could not be confirmed
        public PosTicketPackageDetails PackageDetails { get; set; }
    }
}
