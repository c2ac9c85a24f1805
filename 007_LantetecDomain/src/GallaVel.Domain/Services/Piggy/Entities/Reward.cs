/*
 * Describes one reward as listed by GetRewardsAsync: its type, title, required credits, media,
 * external property, active flag and stock.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class Reward
    {
        public string Uuid { get; set; }

        [JsonProperty("reward_type")]
        public string RewardType { get; set; }

        public string Title { get; set; }

        [JsonProperty("required_credits")]
        public decimal RequiredCredits { get; set; }

        public Media Media { get; set; }

        [JsonProperty("external_property")]
        public string ExternalProperty { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Nullable, so a missing or null stock stays null instead of becoming zero.
        /// </summary>
        public int? Stock { get; set; }

        public string DiscountTrigger { get; set; }
    }
}
