using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alvono.SaleModel;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Newtonsoft.Json;
using SQLite;
using Lantetec.Domain.Data.Common;

namespace Lantetec.Domain.Data.Partial
{
    public class Item : BaseEntity
    {
        [PrimaryKey]
        public long ItemId { get; set; }

        [Indexed]
        public string Number { get; set; }

        public string Name { get; set; }

        public bool AllowDiscount { get; set; }

        public UnitType UnitType { get; set; }

        public bool AskWeight { get; set; }

        public bool AskPrice { get; set; }

        public decimal? AskPriceMin { get; set; }

        public decimal? AskPriceMax { get; set; }

        public bool KeepStock { get; set; }

        public decimal? PurchasePrice { get; set; }

        public ItemStatus Status { get; set; }

        /// <summary>
        /// New items default to Body, which MapItemTypes reports as a Product.
        /// </summary>
        public ItemType ItemType { get; set; } = ItemType.Body;

        public bool HasVariants { get; set; }

        public bool HasComponents { get; set; }

        public bool HasAddons { get; set; }

        public bool SendToKitchenScreen { get; set; }

        [Indexed]
        public long ItemSubGroupId { get; set; }

        [Ignore]
        public virtual ItemSubGroup ItemSubGroup { get; set; }

        public long? ItemBrandId { get; set; }

        [Ignore]
        public virtual ItemBrand ItemBrand { get; set; }

        [Ignore]
        public virtual List<ItemTagMap> ItemTagMaps { get; set; }

        [Ignore]
        public virtual List<ItemImage> ItemImages { get; set; }

        [Ignore]
        public virtual List<ItemPrice> ItemPrices { get; set; }

        [Ignore]
        public virtual List<ItemVariant> ItemVariants { get; set; }

        /// <summary>
        /// Starts as an empty list, as do ItemFormSchemas and FormSchemaItems; the other ignored
        /// lists start null.
        /// </summary>
        [Ignore]
        public virtual List<ItemFormField> ItemFormFields { get; set; } = new List<ItemFormField>();

        [Ignore]
        public virtual ItemTicketInfo ItemTicketInfo { get; set; }

        /// <summary>
        /// Refunds are allowed unless a caller sets this to false.
        /// </summary>
        public bool AllowRefund { get; set; } = true;

        [Ignore]
        public virtual List<ItemAddon> ItemAddons { get; set; }

        [Ignore]
        public virtual List<ItemComponent> MasterItemComponents { get; set; }

        [Ignore]
        public List<PromotionDetail> PromotionDetails { get; set; }

        public int VatGroupId { get; set; }

        [Ignore]
        public virtual VatGroup VatGroup { get; set; }

        [Ignore]
        public virtual List<ItemFormSchema> ItemFormSchemas { get; set; } = new List<ItemFormSchema>();

        [Ignore]
        public virtual List<ItemFormSchemaItem> FormSchemaItems { get; set; } = new List<ItemFormSchemaItem>();

        [Ignore]
        public virtual List<ItemBarcodePrintSetting> ItemBarcodePrintSettings { get; set; }

        public bool InAssortment { get; set; }

        public bool Searchable { get; set; }

        public decimal? VatPercentage { get; set; }

        public bool HasForm { get; set; }

        public string Description { get; set; }

        [Indexed]
        public bool IsFavorite { get; set; }

        public bool EarnLoyaltyPoints { get; set; }

        public long? RelatedItemId { get; set; }

        public int CompanyId { get; set; }

        public int MenuOrder { get; set; }

        [Ignore]
        public virtual Item RelatedItem { get; set; }

        [Ignore]
        public virtual List<Item> RelatedMasterItems { get; set; }

        public int? KitchenGroupId { get; set; }

        public int? AgeGroupId { get; set; }

        [Ignore]
        public virtual AgeGroup AgeGroup { get; set; }

        public int? PackageDepositId { get; set; }

        #region Custom functions

        public override string ToString()
        {
            return this.Number.ToString();
        }

        public SaleItem ToDomain()
        {
            // Tag maps whose ItemTag is null are skipped, and ticket info and age group stay null
            // when not loaded. VatPerc comes from GetVatRate, so a missing VAT group gives 0.
            return new SaleItem
            {
                SaleItemType = MapItemTypes(this.ItemType),
                ItemId = this.ItemId,
                Name = this.Name,
                AllowDiscount = this.AllowDiscount,
                ItemPrices = this.ItemPrices?.Select(p => p.ToDomain()).ToList() ?? new List<SaleItemPrice>(),
                ItemComponents = this.MasterItemComponents?.Select(c => c.ToDomain()).ToList() ?? new List<SaleItemComponent>(),
                ItemVariants = this.ItemVariants?.Select(v => v.ToDomain()).ToList() ?? new List<SaleItemVariant>(),

                ItemType = this.ItemType,
                HasForm = this.HasForm,
                VatPerc = GetVatRate(this.VatGroup),
                VatId = this.VatGroupId,
                VatGroupNumber = this.VatGroup?.Number,
                AskPrice = this.AskPrice,
                AskPriceMin = this.AskPriceMin,
                AskPriceMax = this.AskPriceMax,
                AskWeight = this.AskWeight,
                UnitType = this.UnitType,
                Number = this.Number,
                RelatedItemId = this.RelatedItemId,
                ItemBrandId = (int?)this.ItemBrandId,
                ItemGroupId = (int)(this.ItemSubGroup?.ItemGroupId ?? 0),
                ItemSubGroupId = (int)this.ItemSubGroupId,
                SaleItemStatus = MapItemStatus(this.Status),
                IsFavorite = this.IsFavorite,
                Description = this.Description,
                ItemSubGroupName = this.ItemSubGroup?.Name,
                ItemGroupName = this.ItemSubGroup?.ItemGroup?.Name,
                SendToKitchenScreen = this.SendToKitchenScreen,
                EarnLoyaltyPoints = this.EarnLoyaltyPoints,
                ItemTags = this.ItemTagMaps?
                    .Where(m => m.ItemTag != null)
                    .Select(m => new SaleItemTag
                    {
                        Name = m.ItemTag.Name,
                        TagId = m.ItemTag.ItemTagId,
                    }).ToList() ?? new List<SaleItemTag>(),

                TicketInfo = this.ItemTicketInfo?.ToDomain(),

                ItemGroupNumber = this.ItemSubGroup?.ItemGroup?.Number,
                ItemSubGroupNumber = this.ItemSubGroup?.Number,
                ItemBrandNumber = this.ItemBrand?.Number,
                AllowRefund = this.AllowRefund,
                KitchenGroupId = this.KitchenGroupId,

                AgeGroup = this.AgeGroup == null ? null : new Alvono.Base.SaleModel.SaleAgeGroup { Id = this.AgeGroup.Id, Age = this.AgeGroup.Age, Name = this.AgeGroup.Name },

                PackageDepositId = this.PackageDepositId,
            };
        }

        public static Expression<Func<Item, SaleItem>> Converter()
        {
            return item => new SaleItem
            {
                SaleItemType = MapItemTypes(item.ItemType),
                ItemId = item.ItemId,
                Name = item.Name,
                AllowDiscount = item.AllowDiscount,
                Number = item.Number,
                SendToKitchenScreen = item.SendToKitchenScreen,
            };
        }

        /// <summary>
        /// Button items become Payment lines; Body, Variant and Component all become Product.
        /// </summary>
        private static SaleItemTypes MapItemTypes(ItemType itemType)
        {
            switch (itemType)
            {
                case ItemType.Button:
                    return SaleItemTypes.Payment;
                case ItemType.Body:
                case ItemType.Variant:
                case ItemType.Component:
                    return SaleItemTypes.Product;
                // Any other ItemType value maps to UnknownItem instead of throwing.
                default:
                    return SaleItemTypes.UnknownItem;
            }
        }

        /// <summary>
        /// Four statuses map by name to their sale-model counterparts; every other value falls
        /// through to None.
        /// </summary>
        private static SaleItemStatus MapItemStatus(ItemStatus itemStatus)
        {
            switch (itemStatus)
            {
                case ItemStatus.New:
                    return SaleItemStatus.New;
                case ItemStatus.Readied:
                    return SaleItemStatus.Readied;
                case ItemStatus.Delivered:
                    return SaleItemStatus.Delivered;
                case ItemStatus.ChangedAfterDelivery:
                    return SaleItemStatus.ChangedAfterDelivery;
                default:
                    return SaleItemStatus.None;
            }
        }

        /// <summary>
        /// Picks the rate with the latest StartDate whose date part is on or before today's local
        /// date. Example: a 9% rate started last year and a 21% rate starts next month. Sorting
        /// puts 21% first, the filter skips it, and 9% is returned. A rate starting today counts,
        /// because only dates are compared.
        /// </summary>
        private static decimal GetVatRate(VatGroup vatGroup)
        {
            var vatRate = vatGroup?.VatRates?
                .OrderByDescending(s => s.StartDate)
                .FirstOrDefault(s => s.StartDate.Date <= DateTime.Now.Date)?.Percentage;

            // A null group, a null rate list, or no rate yet in effect all yield 0%.
            return vatRate ?? 0.0m;
        }

        #endregion

        #region CommonProperties implementation

        /// <summary>
        /// Uses the numeric ItemId as text, so 1024 becomes "1024".
        /// </summary>
        public override string GetIdAsString()
        {
            return this.ItemId.ToString();
        }

        #endregion
    }
}
