/*
 * Product entry as listed by GetAllProductsAsync and nested in ProductSaleInfo, with reference
 * number and article data.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class ProductDescription
    {
        public string RefNumber { get; set; }
        public string Description { get; set; }
        public long ReplaceProduct { get; set; }
        public string ArticleNumber { get; set; }
        public string ArticleDescription { get; set; }
    }
}
