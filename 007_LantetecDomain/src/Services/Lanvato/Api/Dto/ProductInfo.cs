/*
 * Reference and description of a product, read by Item.GetDescription.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class ProductInfo
    {
        public int ProductRef { get; set; }
        public string ProductDescription { get; set; }
    }
}
