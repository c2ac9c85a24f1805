/*
 * Holds the log part of a fiscal response, bound by Newtonsoft to snake_case JSON names. Timestamp
 * is a plain integer.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.ActionHandlers
{
    public class FiskalyResultLog
    {
        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("timestamp")]
        public int Timestamp { get; set; }

        [JsonProperty("timestamp_format")]
        public string TimestampFormat { get; set; }
    }
}
