/*
 * Records a trigger met during a sale: its barcode, raw input, type and a Used flag.
 */
using Alvono.SaleModel.DiscountEngine;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleTrigger
    {
        public string Barcode { get; set; }

        public string Input { get; set; }

        public TriggerTypes TriggerType { get; set; }

        public bool Used { get; set; }
    }
}
