/*
 * A product sale within a session, adding a reference number and the selected product parameters.
 */
namespace Lanvato.Api.Request {
    using RenbeTix.Api.Request;
    using System;
    using Lantetec.Domain.Services.Lanvato.Api;

    public class ProductSaleRequest : SessionRequest
    {
        public String RefNumber { get; set; }

        public ProductParameter[] Selections { get; set; }
    }
}
