/*
 * Wraps the receipt so it serializes under a "receipt" JSON property.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyStandardV1Schema
    {
        [JsonProperty("receipt")]
        public FiskalyReceipt Receipt { get; set; }
    }
}
