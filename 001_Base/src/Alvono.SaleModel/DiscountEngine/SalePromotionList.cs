/*
 * A set of promotion details with a selection group, optional hit and amount bounds, and an
 * IsAdvantage flag that defaults to true.
 */
namespace Alvono.SaleModel.DiscountEngine
{
    using System.Collections.Generic;

    public class SalePromotionList
    {
        public bool IsAdvantage { get; set; } = true;

        public long PromotionId { get; set; }
        public long ListId { get; set; }
        public string SelectionGroup { get; set; }
        public int? MinHit { get; set; }
        public int? MaxHit { get; set; }
        public decimal? MinAmount { get; set; }
        public decimal? MaxAmount { get; set; }

        public virtual List<SalePromotionDetail> PromotionDetails { get; set; } = new List<SalePromotionDetail>();


        public override string ToString()
        {
            // For ListId 1, an empty selection group and one detail, this gives "1 (): 1".
            return $"{ListId} ({SelectionGroup}): {PromotionDetails.Count}";
        }
    }
}
