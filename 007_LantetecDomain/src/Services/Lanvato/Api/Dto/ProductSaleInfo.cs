/*
 * Description of a sold product plus a completeness flag.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class ProductSaleInfo
    {
        public ProductDescription Description { get; set; }
        public bool Complete { get; set; }
    }
}
