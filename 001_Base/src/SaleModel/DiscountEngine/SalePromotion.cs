/*
 * Data model for a promotion in the discount engine. It holds the promotion's identity, its
 * validity window (date range, optional time of day and weekday), the benefit definition, mixing
 * and targeting options, and child collections of item lists, triggers and price-line entries.
 * Beyond ToString, which returns Name, it has no logic.
 */
using System;
using System.Collections.Generic;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SalePromotion
    {
        public long PromotionId { get; set; }

        public long PromotionNumber { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The manual factories set 6 for line discounts and 5 for ticket discounts.
        /// </summary>
        public int PromotionType { get; set; }

        public string Code { get; set; }

        public DateTime Start { get; set; }

        public DateTime? End { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public DayOfWeek? DayOfWeek { get; set; }

        public string Options { get; set; }

        public string Distribution { get; set; }

        public BenefitTypes BenefitType { get; set; }

        public decimal BenefitAmount { get; set; }

        /// <summary>
        /// Defaults to 1 when not set, while ItemCount defaults to 0.
        /// </summary>
        public int BenefitItemCount { get; set; } = 1;

        public int ItemCount { get; set; }

        public decimal? MinAmount { get; set; }

        public decimal? MaxAmount { get; set; }

        public MixLevels MixLevel { get; set; }

        public long? CampaignId { get; set; }

        public bool Scaling { get; set; }

        public bool IsActive { get; set; }

        public bool SplitDiscount { get; set; }

        public bool ApplyLast { get; set; }

        public int? PriceLineId { get; set; }

        public int? CustomerId { get; set; }

        public string Remark { get; set; }

        public bool AskAssistance { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// Collections start as empty lists, so callers can add to them without null checks.
        /// </summary>
        public virtual List<SalePromotionList> PromotionsLists { get; set; } = new List<SalePromotionList>();

        public virtual List<SalePromotionTrigger> PromotionTriggers { get; set; } = new List<SalePromotionTrigger>();

        public virtual List<SalePromotionPriceLine> PromotionPriceLines { get; set; } = new List<SalePromotionPriceLine>();

        public bool CanSuggest { get; set; } = true;

        public override string ToString()
        {
            return Name;
        }
    }
}
