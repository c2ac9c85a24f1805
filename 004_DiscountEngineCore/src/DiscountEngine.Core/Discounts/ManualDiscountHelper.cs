/*
 * Creates promotions in memory for discounts entered by hand: a manual discount bound to one sale
 * line, and a discount on the whole ticket. Both draw their ids from one shared counter, so ids
 * are unique across threads for the life of the process, and the first one handed out is 10000001.
 */
using Alvono.SaleModel.DiscountEngine;
using Alvono.SaleModel;


namespace DiscountEngine.Core
{
    public static class ManualDiscountHelper
    {
        /// <summary>
        /// Shared by both factories and changed only inside GetPromotionId.
        /// </summary>
        private static int _promotionIdCounter = 10000000;
        private static object _promotionIdLock = new object();

        /// <summary>
        /// ItemCount and BenefitItemCount of 1 and one list whose single detail points at
        /// saleLineIndex make the promotion target one unit of that line.
        /// </summary>
        public static SaleManualDiscount CreateManualDiscount(int saleLineIndex, BenefitTypes benefitType, decimal benefitValue)
        {
            var promotionId = GetPromotionId();

            var result = new SaleManualDiscount(saleLineIndex)
            {
                Name = "Manual",
                Description = "Manual",
                PromotionId = promotionId,
                PromotionType = (int) DiscountTypes.Manual,
                BenefitAmount = benefitValue,
                BenefitType = benefitType,
                MixLevel = MixLevels.Basket,
                ItemCount = 1,
                BenefitItemCount = 1,
                IsActive = true,
                PromotionsLists =
                {
                    new SalePromotionList
                    {
                        PromotionId = promotionId,
                        ListId = 1,
                        SelectionGroup = "",
                        PromotionDetails =
                        {
                            new SalePromotionDetail
                            {
                                ListId = 1,
                                DetailId = 1,
                                SaleLineId = saleLineIndex
                            }
                        }
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// ItemCount and BenefitItemCount of 0 and a list with no details make this a ticket-wide
        /// promotion, which BenefitApplier.Apply sends down its ticket-discount path. A null name
        /// becomes "Ticket discount", which is also used as the description.
        /// </summary>
        public static SaleTicketDiscount CreateTicketDiscount(BenefitTypes benefitType, decimal benefitValue, string name = null)
        {
            var promotionId = GetPromotionId();

            if (name == null)
                name = "Ticket discount";

            var result = new SaleTicketDiscount
            {
                PromotionId = promotionId,
                PromotionType = (int) DiscountTypes.TicketDiscount,
                BenefitAmount = benefitValue,
                BenefitType = benefitType,
                MixLevel = MixLevels.Basket,
                ItemCount = 0,
                BenefitItemCount = 0,
                Name = name,
                Description = name,
                IsActive = true,
                PromotionsLists =
                {
                    new SalePromotionList
                    {
                        PromotionId = promotionId,
                        ListId = 1,
                        SelectionGroup = ""
                    }
                }
            };

            return result;
        }

        /// <summary>
        /// The lock makes increment and read one step, so concurrent callers never get the same id.
        /// </summary>
        private static int GetPromotionId()
        {
            lock (_promotionIdLock)
            {
                return ++_promotionIdCounter;
            }
        }
    }
}
