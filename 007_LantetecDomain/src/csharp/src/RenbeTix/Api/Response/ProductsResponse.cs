/*
 * Wraps the list of product descriptions; unlike the other responses, it has no Error.
 */
namespace Lanvato.Api.Response {
    using Lantetec.Domain.Services.Lanvato.Api;

    public class ProductsResponse
    {
        public ProductDescription[] Products { get; set; }
    }
}
