/*
 * A tag attached to a sale item: its id and name.
 */
namespace Alvono.SaleModel
{
    public class SaleItemTag
    {
        public long TagId { get; set; }
        public string Name { get; set; }
    }
}
