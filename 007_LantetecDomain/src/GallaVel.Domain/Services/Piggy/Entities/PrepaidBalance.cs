/*
 * Carries a prepaid balance, read from the balance_in_cents JSON field.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class PrepaidBalance
    {
        [JsonProperty("balance_in_cents")]
        public decimal BalanceInCents { get; set; }
    }
}
