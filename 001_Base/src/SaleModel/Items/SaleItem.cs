/*
 * Catalogue item data for the sale engine, along with where a sale line's price came from.
 * SaleItem is a plain property bag with no logic. Its four lists start empty instead of null,
 * AllowRefund starts true and the other flags start false.
 */
using Alvono.Base.PosTicket.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;
using Alvono.Base.SaleModel;
using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Alvono.SaleModel
{
    /// <summary>
    /// Unknown is an alias of Calculated (0), so an unset source reads as Calculated.
    /// </summary>
    public enum SaleLinePriceSource
    {
        Calculated = 0,
        Asked = 1,
        Selected = 2,
        Barcode = 3,
        Unknown = Calculated
    }

    /// <summary>
    /// An item of the catalogue as the sale engine sells it: prices, variants, components and ticket info.
    /// </summary>
    public class SaleItem
    {
        public long ItemId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Defaults to Undefined (0) until it is set.
        /// </summary>
        public SaleItemTypes SaleItemType { get; set; }
        public SaleItemStatus SaleItemStatus { get; set; }
        /// <summary>
        /// ItemType has no member with value 0, so an unset ItemType holds an unnamed value.
        /// </summary>
        public ItemType ItemType { get; set; }
        /// <summary>
        /// Defaults to PCS (0), which is the same value as Quantity.
        /// </summary>
        public UnitType UnitType { get; set; }
        public bool AllowDiscount { get; set; }
        /// <summary>
        /// Starts as true, so an item is refundable unless this is turned off.
        /// </summary>
        public bool AllowRefund { get; set; } = true;
        public bool AskWeight { get; set; }
        public bool AskPrice { get; set; }
        /// <summary>
        /// The price bounds are nullable, so a missing bound is null and not 0.
        /// </summary>
        public decimal? AskPriceMin { get; set; }
        public decimal? AskPriceMax { get; set; }
        public bool HasForm { get; set; }
        public bool IsFavorite { get; set; }
        public bool EarnLoyaltyPoints { get; set; }
        public bool SendToKitchenScreen { get; set; }
        public int? KitchenGroupId { get; set; }
        public int? PackageDepositId { get; set; }
        public long? RelatedItemId { get; set; }
        public decimal VatPerc { get; set; }
        public int VatId { get; set; }
        public string VatGroupNumber { get; set; }
        /// <summary>
        /// Group, subgroup and brand each keep an int id and a separate nullable long number.
        /// </summary>
        public int ItemGroupId { get; set; }
        public long? ItemGroupNumber { get; set; }
        public string ItemGroupName { get; set; }
        public int ItemSubGroupId { get; set; }
        public long? ItemSubGroupNumber { get; set; }
        public string ItemSubGroupName { get; set; }
        public int? ItemBrandId { get; set; }
        public long? ItemBrandNumber { get; set; }
        public SaleAgeGroup AgeGroup { get; set; }
        public SaleItemTicketInfo TicketInfo { get; set; }
        /// <summary>
        /// The lists are initialised empty, but their setters are public, so a caller can still
        /// replace one or set it to null.
        /// </summary>
        public List<SaleItemPrice> ItemPrices { get; set; } = new List<SaleItemPrice>();
        public List<SaleItemVariant> ItemVariants { get; set; } = new List<SaleItemVariant>();
        public List<SaleItemComponent> ItemComponents { get; set; } = new List<SaleItemComponent>();
        public List<SaleItemTag> ItemTags { get; set; } = new List<SaleItemTag>();
    }
}
