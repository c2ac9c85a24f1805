/*
 * Represents a discount entered by hand on a single sale line. Its factories build that discount
 * and a whole-ticket discount as ordinary SalePromotion objects, so the engine can handle them
 * like configured promotions. Both factories set fixed ids and types, MixLevels.Full, an active
 * flag and exactly one promotion list. Only the line discount's list carries a detail, and that
 * detail points at the sale line.
 */
namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleManualDiscount : SalePromotion
    {
        public const int MIN_MANUAL_DISCOUNT_PROMOTION_ID = 10000000;

        public int SaleLineIndex { get; set; }

        public SaleManualDiscount(int saleLineId)
        {
            this.SaleLineIndex = saleLineId;
        }

        public static SaleManualDiscount CreateManualDiscount(int saleLineIndex, BenefitTypes benefitType, decimal benefitValue, string remark = null)
        {
            var promotionId = MIN_MANUAL_DISCOUNT_PROMOTION_ID + saleLineIndex;

            // Item counts of 1, together with a detail whose SaleLineId is the index, tie this
            // discount to that one line.
            return new SaleManualDiscount(saleLineIndex)
            {
                Name = "Manual",
                Description = "Manual",
                PromotionId = promotionId,
                PromotionType = 6,
                BenefitAmount = benefitValue,
                BenefitType = benefitType,
                MixLevel = MixLevels.Full,
                ItemCount = 1,
                BenefitItemCount = 1,
                IsActive = true,
                Remark = remark,
                PromotionsLists = new System.Collections.Generic.List<SalePromotionList>() {
                    new SalePromotionList() {
                        PromotionId = promotionId,
                        ListId = 1,
                        SelectionGroup = "",
                        PromotionDetails = new System.Collections.Generic.List<SalePromotionDetail>() {
                            new SalePromotionDetail() {
                                ListId = 1,
                                DetailId = 1,
                                SaleLineId = saleLineIndex
                            }
                        }
                    }
                }
            };
        }

        public static SaleTicketDiscount CreateTicketDiscount(BenefitTypes benefitType, decimal benefitValue, string name = null, string remark = null)
        {
            // Every ticket discount gets this same fixed id, and its list reuses it.
            var promotionId = 10001000;
            // A null name falls back to "Ticket discount", which is then used for both Name and
            // Description.
            if (name == null)
            {
                name = "Ticket discount";
            }

            // Unlike the line discount, item counts are 0 and the single list has no details.
            return new SaleTicketDiscount
            {
                PromotionId = promotionId,
                PromotionType = 5,
                BenefitAmount = benefitValue,
                BenefitType = benefitType,
                MixLevel = MixLevels.Full,
                ItemCount = 0,
                BenefitItemCount = 0,
                Name = name,
                Description = name,
                IsActive = true,
                Remark = remark,
                PromotionsLists = new System.Collections.Generic.List<SalePromotionList>() {
                    new SalePromotionList() {
                        PromotionId = promotionId,
                        ListId = 1,
                        SelectionGroup = ""
                    }
                }
            };
        }
    }
}
