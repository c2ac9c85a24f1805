using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Formatting = Newtonsoft.Json.Formatting;

namespace Lantetec.Domain.Data
{
    public class Promotion
    {
        [PrimaryKey]
        public long PromotionId { get; set; }
        public long PromotionNumber { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int PromotionType { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        /// <summary>
        /// Nullable fields are passed to the engine as they are, so null values stay null there.
        /// </summary>
        public DayOfWeek? DayOfWeek { get; set; }

        public BenefitType BenefitType { get; set; }
        public decimal BenefitAmount { get; set; }
        public int ItemCount { get; set; }
        /// <summary>
        /// Starts at 1 for new instances.
        /// </summary>
        public int BenefitItemCount { get; set; } = 1;
        public decimal? MinAmount { get; set; }
        public decimal? MaxAmount { get; set; }
        public MixLevel MixLevel { get; set; }
        public bool CanSuggest { get; set; } = true;
        public int CompanyId { get; set; }
        public bool Scaling { get; set; }
        public bool AskBarcode { get; set; }
        public bool IsActive { get; set; }
        public int? PriceLineId { get; set; }


        [Ignore]
        public virtual List<PromotionList> PromotionsLists { get; set; } = new List<PromotionList>();

        [Ignore]
        public virtual List<PromotionTrigger> PromotionTriggers { get; set; } = new List<PromotionTrigger>();
        public int? CustomerId { get; set; }

        
        
        /// <summary>
        /// Maps the stored benefit type to the engine's type case by case; any other value,
        /// including an undefined number, gives null.
        /// </summary>
        private static BenefitTypes? ConvertToDiscountEngineType(BenefitType benefitType)
        {
            switch (benefitType)
            {
                case BenefitType.Perc:
                    return BenefitTypes.Perc;
                case BenefitType.Amount:
                    return BenefitTypes.Amount;
                case BenefitType.ForAmount:
                    return BenefitTypes.ForAmount;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Copies every field except CompanyId and AskBarcode, sets CampaignId to null and Code to
        /// an empty string, and rebuilds triggers, lists and each list's details as new engine
        /// objects, turning any null collection into an empty list. MixLevel and each TriggerType
        /// are cast by numeric value, so the two enum pairs must keep matching numbers. BenefitType
        /// must be Perc, Amount or ForAmount: for any other value the converter returns null and
        /// reading Value throws InvalidOperationException.
        /// </summary>
        public SalePromotion ToDomain()
        {
            return new Alvono.SaleModel.DiscountEngine.SalePromotion()
            {
                BenefitAmount = this.BenefitAmount,
                BenefitItemCount = this.BenefitItemCount,
                BenefitType = ConvertToDiscountEngineType(this.BenefitType).Value,
                CampaignId = null,
                CanSuggest = this.CanSuggest,
                Code = string.Empty,
                DayOfWeek = this.DayOfWeek,
                Description = this.Description,
                End = this.End,
                Start = this.Start,
                StartTime = this.StartTime,
                EndTime = this.EndTime,
                ItemCount = this.ItemCount,
                MinAmount = this.MinAmount,
                MaxAmount = this.MaxAmount,
                MixLevel = (Alvono.SaleModel.DiscountEngine.MixLevels)this.MixLevel,
                Name = this.Name,
                PromotionId = this.PromotionId,
                PromotionNumber = this.PromotionNumber,
                Scaling = this.Scaling,
                PromotionType = this.PromotionType,
                IsActive = this.IsActive,
                PromotionTriggers = this.PromotionTriggers != null ? this.PromotionTriggers.Select(t => new Alvono.SaleModel.DiscountEngine.SalePromotionTrigger()
                {
                    Barcode = t.Barcode,
                    MultiUse = t.MultiUse,
                    PromotionId = t.PromotionId,
                    PromotionTriggerId = t.PromotionTriggerId,
                    TriggerType = (Alvono.SaleModel.DiscountEngine.TriggerTypes)t.TriggerType
                }).ToList() : new List<SalePromotionTrigger>(),
                PromotionsLists = this.PromotionsLists != null ? this.PromotionsLists.Select(l => new Alvono.SaleModel.DiscountEngine.SalePromotionList()
                {
                    IsAdvantage = l.IsAdvantage,
                    ListId = l.ListId,
                    MaxAmount = l.MaxAmount,
                    MaxHit = l.MaxHit,
                    MinAmount = l.MinAmount,
                    MinHit = l.MinHit,
                    PromotionId = l.PromotionId,
                    SelectionGroup = l.SelectionGroup,
                    PromotionDetails = l.PromotionDetails != null ? l.PromotionDetails.Select(d => new Alvono.SaleModel.DiscountEngine.SalePromotionDetail
                    {
                        DetailId = d.DetailId,
                        IsExcludeDetail = d.IsExcludeDetail,
                        ItemBrandId = d.ItemBrandId,
                        ItemGroupId = d.ItemGroupId,
                        ItemId = d.ItemId,
                        ItemSubGroupId = d.ItemSubGroupId,
                        ItemTagId = d.ItemTagId,
                        ListId = d.ListId,
                        SaleLineId = d.SaleLineId
                    }).ToList() : new List<SalePromotionDetail>(),
                }).ToList() : new List<SalePromotionList>(),
                PriceLineId = this.PriceLineId,
                CustomerId = this.CustomerId
            };
        }
    }

    public class PromotionDetail
    {
        public long ListId { get; set; }
        [PrimaryKey]
        public long DetailId { get; set; }
        public long? ItemGroupId { get; set; }
        [Ignore]
        public virtual Partial.ItemGroup ItemGroup { get; set; }
        public long? ItemId { get; set; }
        [Ignore]
        public virtual Partial.Item Item { get; set; }
        public long? ItemBrandId { get; set; }
        [Ignore]
        public virtual Partial.ItemSubGroup ItemSubGroup { get; set; }
        public long? ItemSubGroupId { get; set; }
        [Ignore]
        public virtual Partial.ItemBrand ItemBrand { get; set; }
        public int? SaleLineId { get; set; }
        public long? ItemTagId { get; set; }
        public bool IsExcludeDetail { get; set; }

        [Ignore]
        public virtual PromotionList PromotionList { get; set; }
    }

    /// <summary>
    /// Item list of a promotion, keyed by ListId and tied to its promotion by PromotionId; for new
    /// instances IsAdvantage starts true and the details list starts empty.
    /// </summary>
    public class PromotionList
    {
        public long PromotionId { get; set; }
        [PrimaryKey]
        public long ListId { get; set; }
        public bool IsAdvantage { get; set; } = true;
        public string SelectionGroup { get; set; }
        public int? MinHit { get; set; }
        public int? MaxHit { get; set; }
        public decimal? MinAmount { get; set; }
        public decimal? MaxAmount { get; set; }

        [Ignore]
        public virtual List<PromotionDetail> PromotionDetails { get; set; } = new List<PromotionDetail>();

        [Ignore]
        public virtual Promotion Promotion { get; set; }
    }
}
