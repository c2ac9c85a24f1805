/*
 * Order state from the service: its items, an integer amount, state text, an id and an Empty flag,
 * plus the inherited Error.
 */
namespace Lanvato.Api.Response {
    using RenbeTix.Api.Response;
    using System;
    using Lantetec.Domain.Services.Lanvato.Api;

    public class OrderResponse : BaseResponse
    {
        public Item[] Items { get; set; }

        public Int32 Amount { get; set; }

        public String State { get; set; }

        public Int32 OrderId { get; set; }

        public Boolean Empty { get; set; }
    }
}
