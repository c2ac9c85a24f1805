/*
 * Settings for discount calculation: a parallel flag, a discount-on-discount mode that defaults to
 * CalculateFromDiscountedPrice, and a map of which promotion classes may stack on which.
 */
using System.Collections.Generic;
using Alvono.Base.SaleModel.DiscountEngine;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleDiscountSettings
    {
        public bool AllowParallel { get; set; }

        public DiscountOnDiscountModes DiscountOnDiscountMode { get; set; } =
            DiscountOnDiscountModes.CalculateFromDiscountedPrice;

        /// <summary>
        /// Keyed by the class discounted upon; each value holds the classes allowed on top of it.
        /// </summary>
        private Dictionary<int, HashSet<int>> _discountOnDiscounts;

        /// <summary>
        /// Each read builds a new instance, so changes made to it are not kept.
        /// </summary>
        public static SaleDiscountSettings Default => new SaleDiscountSettings();

        public SaleDiscountSettings()
        {
            _discountOnDiscounts = new Dictionary<int, HashSet<int>>();
        }
        /// <summary>
        /// Calling it with (1, 2) stores 1 under key 2; repeated pairs are ignored by the set.
        /// </summary>
        public void AllowDiscountOnDiscount(int promotionClassId1, int promotionClassId2)
        {
            if (!_discountOnDiscounts.ContainsKey(promotionClassId2))
                _discountOnDiscounts.Add(promotionClassId2, new HashSet<int>());

            _discountOnDiscounts[promotionClassId2].Add(promotionClassId1);
        }

        /// <summary>
        /// Returns the stored set itself, so changes made by callers alter these settings; an
        /// unknown id gets a new empty set.
        /// </summary>
        public HashSet<int> PromotionTypeIsAllowedOn(int promotionClassId)
        {
            if (!_discountOnDiscounts.ContainsKey(promotionClassId))
                return new HashSet<int>();

            return _discountOnDiscounts[promotionClassId];
        }
    }
}
