/*
 * Request body for a reward reception, carrying the contact uuid, contact identifier value and
 * reward uuid under snake_case JSON names.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class RewardCreditReceipton
    {
        [JsonProperty("contact_uuid")]
        public string ContactUuid { get; set; }

        [JsonProperty("contact_identifier_value")]
        public string ContactIdentifierValue { get; set; }

        [JsonProperty("reward_uuid")]
        public string RewardUuid { get; set; }
    }
}
