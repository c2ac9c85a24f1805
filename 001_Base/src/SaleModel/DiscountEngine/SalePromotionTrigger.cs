/*
 * Links a promotion to a trigger barcode of a given type, together with a MultiUse flag.
 */
using Alvono.SaleModel.DiscountEngine;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SalePromotionTrigger
    {
        public long PromotionId { get; set; }

        public long PromotionTriggerId { get; set; }

        public string Barcode { get; set; }

        public bool MultiUse { get; set; }

        public TriggerTypes TriggerType { get; set; }
    }
}
