/*
 * Holds a response signature's value, algorithm, counter and public key, bound by Newtonsoft to
 * lower-case JSON names such as public_key.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.ActionHandlers
{
    public class FiskalyResultSignature
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("algorithm")]
        public string Algorithm { get; set; }

        [JsonProperty("counter")]
        public int Counter { get; set; }

        [JsonProperty("public_key")]
        public string PublicKey { get; set; }
    }
}
