/*
 * Holds a signature result read from JSON: the signature value, its algorithm, the public key and
 * an integer counter, each bound by snake_case name.
 */
using Newtonsoft.Json;
using System;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyResultSignature
    {
        [JsonProperty("value")]
        public String Value { get; set; }

        [JsonProperty("algorithm")]
        public String Algorithm { get; set; }

        [JsonProperty("counter")]
        public int Counter { get; set; }

        [JsonProperty("public_key")]
        public String PublicKey { get; set; }
    }
}
