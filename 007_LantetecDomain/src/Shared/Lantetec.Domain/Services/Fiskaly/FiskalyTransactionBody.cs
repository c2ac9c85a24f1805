/*
 * Body of the first PUT that opens a transaction; SendReceiptAsync fills it with state ACTIVE, the
 * client id and the ticket's guid and number.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyTransactionBody
    {
        public const string ActiveState = "ACTIVE";

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("metadata")]
        public Dictionary<string, string> MetaData { get; set; }
    }
}
