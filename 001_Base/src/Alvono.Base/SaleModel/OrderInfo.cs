/*
 * Plain data holder pairing an order reference with a state string.
 */
namespace Alvono.Base.SaleModel
{
    public class OrderInfo
    {
        public string OrderReference { get; set; }
        public string State { get; set; }
    }
}
