/*
 * A shared Error slot for responses. JsonIgnore keeps it out of JSON, so it is set only in code.
 */
namespace RenbeTix.Api.Response {
    using Newtonsoft.Json;
    using Lantetec.Domain.Services.Lanvato.Api;

    public class BaseResponse
    {
        [JsonIgnore]
        public Error Error { get; set; }
    }
}
