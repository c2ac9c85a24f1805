/*
 * Plain holder for the card and terminal details that FinancialTransactionResponseHandler copies
 * out of a financial transaction response for listeners.
 */
namespace CaltaVo.Domain {
    public class TransactionInfo
    {
        public string AquirerId { get; set; }
        public string CardAppId { get; set; }
        public string CardAppLabel { get; set; }
        public string CardExpDate { get; set; }
        public string CardNumber { get; set; }
        public string EP2AuthCode { get; set; }
        public string TrmId { get; set; }
    }
}
