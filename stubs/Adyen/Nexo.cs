// Stand-in for the Adyen library's Nexo (Terminal API) message model: the classes and members that 007's AdyenEftDevice
// and its receipt printing use, as the stand-in terminal (Terminal.cs) reads and writes them.
using System.Text.Json;
using System.Text.Json.Nodes;
using Adyen.Model.ApplicationInformation;
using Adyen.Service;

namespace Adyen.Model.Nexo.Message
{
    public class SaleToPOIRequest
    {
        public MessageHeader MessageHeader { get; set; }
        public object MessagePayload { get; set; }
    }
}

namespace Adyen.Model.Nexo
{
    public enum MessageClassType { Service, Device, Event }
    /// <summary>
    /// Only four categories here; the Adyen library's MessageCategoryType also has others, such as
    /// Admin, CardAcquisition and Reversal.
    /// </summary>
    public enum MessageCategoryType { Payment, Abort, TransactionStatus, Display }
    public enum MessageType { Request, Response, Notification }
    public enum ResultType { Success, Failure, Partial }
    /// <summary>
    /// Six conditions here; the library's ErrorConditionType has more, such as Busy, DeviceOut and
    /// WrongPIN.
    /// </summary>
    public enum ErrorConditionType { Aborted, Cancel, InProgress, NotFound, Refusal, UnavailableService }
    public enum PaymentType { Normal, Refund }
    /// <summary>
    /// The library's DocumentQualifierType also has Journal, SaleReceipt, Voucher and Document.
    /// </summary>
    public enum DocumentQualifierType { CashierReceipt, CustomerReceipt }

    /// <summary>
    /// The library's MessageHeader also carries ProtocolVersion and DeviceID; they are missing
    /// here, so they are neither read nor written.
    /// </summary>
    public class MessageHeader
    {
        public MessageClassType MessageClass { get; set; }
        public MessageCategoryType MessageCategory { get; set; }
        public MessageType MessageType { get; set; }
        public string SaleID { get; set; }
        public string ServiceID { get; set; }
        public string POIID { get; set; }
    }

    public class SaleToPOIResponse
    {
        public MessageHeader MessageHeader { get; set; }
        public object MessagePayload { get; set; }

        /// <summary>The payload is the member besides the header, named by its class.</summary>
        internal static SaleToPOIResponse Read(JsonNode node) => new()
        {
            MessageHeader = node["MessageHeader"].Deserialize<MessageHeader>(PosPaymentLocalApi.Json),
            MessagePayload = node.AsObject().Where(p => p.Key != "MessageHeader")
                .Select(p => p.Value.Deserialize(Type.GetType(typeof(MessageHeader).Namespace + "." + p.Key, true), PosPaymentLocalApi.Json)).FirstOrDefault()
        };
    }

    public class AmountsReq { public string Currency { get; set; } public decimal? RequestedAmount { get; set; } }
    public class PaymentTransaction { public AmountsReq AmountsReq { get; set; } }
    public class TransactionIdentification { public DateTime TimeStamp { get; set; } public string TransactionID { get; set; } }
    public class SaleToAcquirerData { public ApplicationInfo ApplicationInfo { get; set; } }
    public class SaleData { public SaleToAcquirerData SaleToAcquirerData { get; set; } public TransactionIdentification SaleTransactionID { get; set; } }
    public class PaymentData { public PaymentType PaymentType { get; set; } }

    public class PaymentRequest
    {
        public SaleData SaleData { get; set; }
        public PaymentTransaction PaymentTransaction { get; set; }
        public PaymentData PaymentData { get; set; }
    }

    public class Response
    {
        public ResultType Result { get; set; }
        public ErrorConditionType? ErrorCondition { get; set; }
        public string AdditionalResponse { get; set; }
    }

    public class OutputText { public string Text { get; set; } }
    public class OutputContent { public OutputText[] OutputText { get; set; } }
    public class PaymentReceipt { public DocumentQualifierType DocumentQualifier { get; set; } public OutputContent OutputContent { get; set; } }
    public class CardData { public string MaskedPAN { get; set; } public string PaymentBrand { get; set; } }
    public class PaymentInstrumentData { public CardData CardData { get; set; } }
    public class PaymentAcquirerData { public string ApprovalCode { get; set; } }
    public class PaymentResult { public PaymentInstrumentData PaymentInstrumentData { get; set; } public PaymentAcquirerData PaymentAcquirerData { get; set; } }

    public class PaymentResponse
    {
        public Response Response { get; set; }
        public PaymentResult PaymentResult { get; set; }
        public PaymentReceipt[] PaymentReceipt { get; set; }
    }

    public class MessageReference
    {
        public MessageCategoryType MessageCategory { get; set; }
        public string SaleID { get; set; }
        public string ServiceID { get; set; }
    }

    public class AbortRequest { public string AbortReason { get; set; } public MessageReference MessageReference { get; set; } }

    public class TransactionStatusRequest
    {
        public bool ReceiptReprintFlag { get; set; }
        public DocumentQualifierType[] DocumentQualifier { get; set; }
        public MessageReference MessageReference { get; set; }
    }

    public class RepeatedResponseMessageBody { public PaymentResponse MessagePayload { get; set; } }
    public class RepeatedMessageResponse { public RepeatedResponseMessageBody RepeatedResponseMessageBody { get; set; } }
    public class TransactionStatusResponse { public Response Response { get; set; } public RepeatedMessageResponse RepeatedMessageResponse { get; set; } }
}

namespace Adyen.Model.ApplicationInformation
{
    public class CommonField { public string Name { get; set; } public string Version { get; set; } }
    public class ExternalPlatform { public string Integrator { get; set; } public string Name { get; set; } public string Version { get; set; } }
    public class MerchantDevice { public string Os { get; set; } public string OsVersion { get; set; } public string Reference { get; set; } }
    public class ApplicationInfo
    {
        public CommonField MerchantApplication { get; set; }
        public ExternalPlatform ExternalPlatform { get; set; }
        public MerchantDevice MerchantDevice { get; set; }
    }
}
