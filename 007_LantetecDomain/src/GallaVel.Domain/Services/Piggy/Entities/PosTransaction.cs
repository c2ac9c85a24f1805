/*
 * Request body for a POS transaction, sent by MakePosTransactionAsync; the attributes write the
 * fields as amount, transaction_id and terminal_id.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Piggy
{
    public class PosTransaction
    {
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("transaction_id")]
        public decimal TransactionId { get; set; }

        [JsonProperty("terminal_id")]
        public decimal TerminalId { get; set; }
    }
}
