/*
 * Maps one VAT rate and its amount from JSON, keeping both as strings, not numbers.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyVatRateAmount
    {
        [JsonProperty("vat_rate")]
        public string VatRate { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }
    }
}
