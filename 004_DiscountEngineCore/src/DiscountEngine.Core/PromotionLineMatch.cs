/*
 * Holds a used quantity and an IsAdvantageLine flag (default true); ToString prints the quantity.
 */
namespace DiscountEngine.Core
{
    public class PromotionLineMatch
    {
        public bool IsAdvantageLine { get; set; } = true;
        public decimal UsedQty { get; set; }

        public override string ToString()
        {
            return UsedQty.ToString();
        }
    }
}
