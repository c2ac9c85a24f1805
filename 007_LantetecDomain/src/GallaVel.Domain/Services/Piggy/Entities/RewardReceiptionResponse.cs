/*
 * Reply to a reward reception: a Data wrapper with the reception's id, credits, title, reward,
 * card, shop and collected flag.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class RewardReceiptionResponse
    {
        public RewardReceiptionResponseData Data { get; set; }
    }

    public class RewardReceiptionResponseData
    {
        public int Id { get; set; }
        public int Credits { get; set; }

        public string Title { get; set; }

        public Reward Reward { get; set; }

        public Card Card { get; set; }
        public Shop Shop { get; set; }

        /// <summary>
        /// Typed as dynamic, so whatever JSON token arrives is kept without a fixed type.
        /// </summary>
        [JsonProperty("expires_at")]
        public dynamic ExpiresAt { get; set; }

        [JsonProperty("has_been_collected")]
        public bool HasBeenCollected { get; set; }
    }
}
