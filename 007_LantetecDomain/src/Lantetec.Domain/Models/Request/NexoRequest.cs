/*
 * Plain data classes that nest into a single payment request: NexoRequest wraps SaleToPOIRequest,
 * which pairs a MessageHeader with a PaymentRequest. The PaymentRequest holds the sale transaction
 * id and timestamp, the requested amount and currency, proprietary terminal tags and the payment
 * type. None of these classes holds logic.
 */
namespace Lantetec.Domain.Models.Request
{
    public class NexoRequest
    {
        public SaleToPOIRequest SaleToPOIRequest { get; set; }       
    }

    public class SaleToPOIRequest
    {
        public MessageHeader MessageHeader { get; set; }
        public PaymentRequest PaymentRequest { get; set; }
    }

    /// <summary>
    /// The response classes reuse this header type too, so a field added here appears on messages
    /// in both directions.
    /// </summary>
    public class MessageHeader
    {
        public string SaleID { get; set; }

        public string MessageClass { get; set; }
        public string POIID { get; set; }
        public string ServiceID { get; set; }
        public string MessageType { get; set; }
        public string ProtocolVersion { get; set; }
        public string MessageCategory { get; set; }
    }

    public class PaymentRequest
    {
        public SaleData SaleData { get; set; }
        public PaymentTransaction PaymentTransaction { get; set; }
        public PaymentData PaymentData { get; set; }
    }

    public class SaleData
    {
        public SaleTransactionID SaleTransactionID { get; set; }
    }

    public class SaleTransactionID
    {
        public string TransactionID { get; set; }
        public string TimeStamp { get; set; }
    }

    public class PaymentTransaction
    {
        public AmountsReq AmountsReq { get; set; }
        public ProprietaryTags ProprietaryTags { get; set; }
    }

    public class AmountsReq
    {
        public string Currency { get; set; }
        /// <summary>
        /// This amount is a double, while the response reports AuthorizedAmount as a string, so
        /// matching the two needs a parse.
        /// </summary>
        public double RequestedAmount { get; set; }
    }

    /// <summary>
    /// The Response namespace declares its own ProprietaryTags with receipt logic; this
    /// request-side class only carries ids and settings.
    /// </summary>
    public class ProprietaryTags
    {
        public string TerminalId { get; set; }
        public string EcrId { get; set; }
        public string MerchantId { get; set; }
        public int EcrPrintMode { get; set; }
        public string RefundPassword { get; set; }
    }

    public class PaymentData
    {
        public string PaymentType { get; set; }
    }
    public class ReversalRequest
    {
        public string ReversalReason { get; set; }
        public OriginalPOITransaction OriginalPOITransaction { get; set; }
    }


    public class OriginalPOITransaction
    {
        public string POIID { get; set; }
    }
}
