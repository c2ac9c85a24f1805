/*
 * Wraps the standard_v1 schema object under its JSON name for deserialization.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalySchema
    {
        [JsonProperty("standard_v1")]
        public FiskalyStandardV1Schema StandardV1 { get; set; }
    }
}
