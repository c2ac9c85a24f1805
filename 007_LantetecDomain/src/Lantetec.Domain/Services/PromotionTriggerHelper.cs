/*
 * Flattens the triggers of every promotion and stops at the first trigger with a barcode that fits
 * the scanned code. A promotion with no trigger list counts as having no triggers rather than
 * failing.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.SaleModel.DiscountEngine;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Tells whether a scanned barcode triggers a promotion (exact barcode, or a pattern with one '*' at its start or end).
    /// </summary>
    public static class PromotionTriggerHelper
    {
        public static bool IsBarcodePromotionTrigger(string barcode, List<SalePromotion> promotions)
        {
            return !string.IsNullOrEmpty(barcode) && promotions
                .SelectMany(p => p.PromotionTriggers ?? new List<SalePromotionTrigger>())
                .Any(t => t.Barcode != null && Matches(barcode, t));
        }

        private static bool Matches(string barcode, SalePromotionTrigger trigger)
        {
            switch (trigger.TriggerType)
            {
                case TriggerTypes.BarcodeScan:
                case TriggerTypes.ManualAction:
                    return barcode == trigger.Barcode;
                case TriggerTypes.BarcodePattern:
                    var star = trigger.Barcode.IndexOf('*');
                    // A pattern with no star, or with more than one, never matches. Example: "12*"
                    // matches "12345" by prefix and "*45" matches it by suffix. A star in the
                    // middle compares only the text before it, so "1*9" also matches "12345".
                    if (star < 0 || star != trigger.Barcode.LastIndexOf('*'))
                        return false;
                    return star == 0
                        ? barcode.EndsWith(trigger.Barcode.Substring(1))
                        : barcode.StartsWith(trigger.Barcode.Substring(0, star));
                default:
                    return false;
            }
        }
    }
}
