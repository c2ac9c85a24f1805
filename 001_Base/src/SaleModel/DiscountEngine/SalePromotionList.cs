/*
 * A group of promotion details within one promotion, with optional hit and amount limits and an
 * IsAdvantage flag that starts as true.
 */
using System.Collections.Generic;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SalePromotionList
    {
        public long PromotionId { get; set; }

        public long ListId { get; set; }

        public string SelectionGroup { get; set; }

        public int? MinHit { get; set; }

        public int? MaxHit { get; set; }

        public decimal? MinAmount { get; set; }

        public decimal? MaxAmount { get; set; }

        public bool IsAdvantage { get; set; } = true;

        public virtual List<SalePromotionDetail> PromotionDetails { get; set; } = new List<SalePromotionDetail>();

        public override string ToString()
        {
            // Prints the list id, selection group and detail count, so a manual line discount's
            // list gives "1 (): 1".
            return string.Format("{0} ({1}): {2}", ListId, SelectionGroup, PromotionDetails.Count);
        }
    }
}
