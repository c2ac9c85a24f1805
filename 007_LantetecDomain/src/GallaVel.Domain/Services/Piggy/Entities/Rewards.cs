/*
 * Wraps the reward list returned by GetRewardsAsync under the Data field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lantetec.Domain.Services.Piggy
{
    public class Rewards
    {
        public List<Reward> Data { get; set; }
    }
}
