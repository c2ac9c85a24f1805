/*
 * A price-line benefit for a promotion: type, amount and item count, with the count defaulting to
 * 1.
 */
namespace Alvono.SaleModel.DiscountEngine
{
    public class SalePromotionPriceLine
    {
        public int PriceLineId { get; set; }

        public long PromotionId { get; set; }

        public BenefitTypes BenefitType { get; set; }

        public decimal BenefitAmount { get; set; }

        public int BenefitItemCount { get; set; } = 1;
    }
}
