/*
 * Shape of a POS transaction reply: a Data wrapper holding the created record's uuid, ids,
 * creation time and amount in cents.
 */
using Newtonsoft.Json;
using System;

namespace Lantetec.Domain.Services.Piggy
{
    public class PosTransactionResponse
    {
        /// <summary>
        /// Data and Uuid carry no attribute, so Newtonsoft binds them by case-insensitive name
        /// match.
        /// </summary>
        public PosTransactionResponseData Data { get; set; }
    }

    public class PosTransactionResponseData
    {
        public string Uuid { get; set; }

        [JsonProperty("transaction_id")]
        public string TransactionId { get; set; }

        [JsonProperty("terminal_id")]
        public string TerminalId { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("amount_in_cents")]
        public int AmountInCents { get; set; }
    }
}
