/*
 * One discount on a sale line detail: the per-unit amount together with the id, type and benefit
 * type of the promotion it came from. ToString joins id, benefit type and amount with spaces.
 */
namespace Alvono.SaleModel
{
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

        public override string ToString() => $"{PromotionId} {BenefitType} {UnitDiscount}";
    }
}
