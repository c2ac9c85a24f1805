/*
 * Defines the SQLite-mapped order line and a link row that joins order lines to devices. An order
 * line stores quantity, price, discount, amounts, VAT and kitchen state. It also holds copies of
 * the item, variant, group, subgroup, brand and VAT group numbers and texts, so these values are
 * read from the line itself rather than from the related rows. Every navigation property is marked
 * Ignore, so SQLite neither stores nor loads it; each one stays null unless code assigns it.
 */
using Alvono.Base.Base.Enums;
using VeltaZa.Common.Models.VeltaZa.Enums;
using SQLite;
using System;
using System.Collections.Generic;
using Lantetec.Domain.Data.Partial;

namespace Lantetec.Domain.Data
{
    public class OrderLine
    {
        /// <summary>
        /// The database assigns this id on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public long OrderLineId { get; set; }
        public long OrderId { get; set; }
        [Ignore]
        public virtual Order Order { get; set; }
        public decimal Qty { get; set; }
        public long ItemId { get; set; }
        [Ignore]
        public virtual Item Item { get; set; }
        public long? ItemVariantId { get; set; }
        public string Remark { get; set; }
        public Guid Guid { get; set; }
        public decimal VatPercentage { get; set; }
        public int? VatGroupId { get; set; }
        [Ignore]
        public virtual VatGroup VatGroup { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public PosTicketOrderKitchenState KitchenState { get; set; }
        public bool KitchenStateChanged { get; set; }
        public decimal Discount { get; set; }
        public decimal Amount { get; set; }
        public decimal VatAmount { get; set; }
        public string Barcode { get; set; }
        public string ItemNumber { get; set; }
        public string VariantCode { get; set; }
        public string VariantDescription { get; set; }
        public long? ItemGroupId { get; set; }
        [Ignore]
        public virtual ItemGroup ItemGroup { get; set; }
        public long? ItemSubGroupId { get; set; }
        [Ignore]
        public virtual ItemSubGroup ItemSubGroup { get; set; }
        public long? ItemBrandId { get; set; }
        [Ignore]
        public virtual ItemBrand ItemBrand { get; set; }
        public string ItemGroupNumber { get; set; }
        public string ItemSubgroupNumber { get; set; }
        public string ItemBrandNumber { get; set; }
        public int SaleLineIndex { get; set; }
        public bool AllowDiscount { get; set; }
        public bool Refunded { get; set; }
        public bool Returned { get; set; }
        public bool SendToKitchenScreen { get; set; }
        public decimal? PurchasePrice { get; set; }
        public string ContentType { get; set; }
        public decimal Content { get; set; }
        public int? TimeslotId { get; set; }

        [Ignore]
        public virtual List<Device> KitchenDevices { get; set; }
        public string VatGroupNumber { get; set; }
        public Guid? RelatedSaleLine { get; set; }
        public bool IsRelatedSaleLine { get; set; }
        public bool AllowRefund { get; set; }
        /// <summary>
        /// New instances start as SalesItem unless another type is set or read from the row.
        /// </summary>
        public ItemType ItemType { get; set; } = ItemType.SalesItem;
        public UnitType UnitType { get; set; }
        /// <summary>
        /// Attributes, FormData, Components, TicketDetails and Tags are stored as plain strings;
        /// any structure inside them is handled outside this class.
        /// </summary>
        public string Attributes { get; set; }
        public string FormData { get; set; }
        public string Components { get; set; }
        public string TicketDetails { get; set; }
        public string Tags { get; set; }
        public decimal Price { get; set; }
        public string FormDataPerUnit { get; set; }
    }

    /// <summary>
    /// Each row pairs an OrderLineId with a DeviceId. Both columns are indexed, but no primary key
    /// or unique index is declared, so the table accepts the same pair more than once.
    /// </summary>
    public class OrderLineDevice
    {
        [Indexed]
        public long OrderLineId { get; set; }

        [Indexed]
        public int DeviceId { get; set; }

        [Ignore]
        public virtual OrderLine OrderLine { get; set; }

        [Ignore]
        public virtual Device Device { get; set; }
    }
}
