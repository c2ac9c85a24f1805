/*
 * Describes a subscription type as id, name, description, active flag and strategy, bound by
 * property name.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class SubscriptionType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public string Strategy { get; set; }
    }
}
