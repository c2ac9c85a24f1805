/*
 * Holds the discounts applied to one sale line. Each SaleLineDiscount records a per-unit amount,
 * its benefit type and the promotion that produced it, and Discount adds them up.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleModel
{
    public class SaleLineDetail
    {
        public decimal Discount
        {
            // Sums UnitDiscount over all entries, so an empty list gives 0; for example, entries
            // of 1.50 and 0.25 give 1.75.
            get { return SaleLineDiscounts.Sum(d => d.UnitDiscount); }
        }

        public virtual IList<SaleLineDiscount> SaleLineDiscounts { get; set; } = new List<SaleLineDiscount>();
    }

    public class SaleLineDiscount
    {
        public SaleLineDiscount(decimal unitDiscount, int promotionType, BenefitTypes benefitType, long promotionId)
        {
            UnitDiscount = unitDiscount;
            PromotionType = promotionType;
            PromotionId = promotionId;
            BenefitType = benefitType;
        }

        public decimal UnitDiscount { get; set; }
        public BenefitTypes BenefitType { get; set; }
        public long PromotionId { get; set; }
        public int PromotionType { get; set; }

        public override string ToString()
        {
            return $"{PromotionId} {BenefitType} {UnitDiscount}";
        }
    }
}
