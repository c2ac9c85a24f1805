/*
 * Pairs a subscription type with an is-subscribed flag and status text, read from snake_case JSON
 * fields.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class Subscription
    {
        [JsonProperty("subscription_type")]
        public SubscriptionType SubscriptionType { get; set; }

        [JsonProperty("is_subscribed")]
        public bool IsSubscribed { get; set; }

        public string Status { get; set; }
    }
}
