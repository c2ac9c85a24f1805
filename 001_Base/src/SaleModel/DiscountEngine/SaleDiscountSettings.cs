/*
 * Discount engine settings: whether parallel promotions are allowed, how a discount on an already
 * discounted line is calculated, and which promotion classes may stack on which. The stacking
 * rules live in a dictionary mapping a class to the set of classes registered against it.
 * AllowDiscountOnDiscount writes to it, and PromotionTypeIsAllowedOn and IsAllowedOn read it.
 */
using System.Collections.Generic;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleDiscountSettings
    {
        private readonly Dictionary<int, HashSet<int>> _discountOnDiscounts; 

        /// <summary>
        /// Returns a new instance on every read, so changes made to one Default never affect the
        /// next.
        /// </summary>
        public static SaleDiscountSettings Default
        {
            get { return new SaleDiscountSettings(); }
        }

        public SaleDiscountSettings()
        {
            _discountOnDiscounts = new Dictionary<int, HashSet<int>>();
        }

        public bool AllowParallel { get; set; }

        public DiscountOnDiscountModes DiscountOnDiscountMode { get; set; } = DiscountOnDiscountModes.CalculateFromDiscountedPrice;

        /// <summary>
        /// Stores class 1 under key class 2, and repeated calls add nothing new to the set. After
        /// AllowDiscountOnDiscount(3, 7), IsAllowedOn(7, 3) is true, but IsAllowedOn(3, 7) stays
        /// false unless that pair is registered separately.
        /// </summary>
        public void AllowDiscountOnDiscount(int promotionClassId1, int promotionClassId2)
        {
            if (!_discountOnDiscounts.ContainsKey(promotionClassId2))
            {
                _discountOnDiscounts.Add(promotionClassId2, new HashSet<int>());
            }

            _discountOnDiscounts[promotionClassId2].Add(promotionClassId1);
        }

        /// <summary>
        /// Returns which promotion types specified type is mixable and won't be ignored in the DiscountEngine
        /// </summary>
        public HashSet<int> PromotionTypeIsAllowedOn(int promotionClassId)
        {
            // An unknown class gets a fresh empty set. A known class gets the stored set itself,
            // so adding to the result changes the settings.
            if (!_discountOnDiscounts.ContainsKey(promotionClassId))
                return new HashSet<int>();

            return _discountOnDiscounts[promotionClassId];
        }

        public bool IsAllowedOn(int promotionClassId1, int promotionClassId2)
        {
            if (!_discountOnDiscounts.ContainsKey(promotionClassId1))
            {
                return false;
            }

            if (!_discountOnDiscounts[promotionClassId1].Contains(promotionClassId2))
            {
                return false;
            }

            return true;
        }
    }
}
