/*
 * Turns plain argument lists into SOAP calls. Each public client method packs its arguments into
 * one TransactionRequest and places it as the single bare body element of a request message. It
 * then sends that message through the WCF channel and hands back only the inner object of the
 * reply body. The three operations share that one request type and differ only in the body
 * element's name and in which fields they fill. Warning CS1591 (missing XML doc comment) stays off
 * for everything up to the matching restore at the end.
 */
#pragma warning disable 1591

// The rest of the generated SEPAY Wireless ECR client around the service contract in ClientBase.designer.cs: the message
// contracts of its three operations (document literal, not wrapped) and the ClientBase client that SepayEftDevice calls.
namespace Alvono.Mobile.POS.EftDevices.Sepay {

    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="https://services.sepay.nl/WECR")]
    public partial class TransactionRequest {
        /// <summary>
        /// XmlSerializer writes these elements in Order sequence: type, apiVersion, login, sid,
        /// transactionref, receiptno, amount, signature. Changing an Order value changes the
        /// element order on the wire.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)] public int type;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)] public string apiVersion;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)] public string login;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)] public string sid;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=4)] public string transactionref;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=5)] public string receiptno;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=6)] public decimal amount;
        /// <summary>
        /// By the XmlSerializer convention for a member named amount plus Specified, amount is
        /// written only while this flag is true. StartTransaction sets it; status and cancel
        /// requests leave it false, so their bodies carry no amount element even though the field
        /// holds 0.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()] public bool amountSpecified;
        /// <summary>
        /// Written as an xs:base64Binary element, so the bytes travel as base64 text inside the
        /// XML.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=7)] public byte[] signature;
    }

    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="https://services.sepay.nl/WECR")]
    public partial class StartTransactionResponse {
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)] public string status;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)] public string message;
    }

    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="https://services.sepay.nl/WECR")]
    public partial class GetTransactionStatusResponse {
        /// <summary>
        /// Only this answer carries the transaction's result and error texts, next to an echoed
        /// transactionref; the start and cancel answers have status and message alone.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)] public string status;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)] public string message;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=2)] public string transactionref;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=3)] public string transactionresult;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=4)] public string transactionerror;
    }

    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="https://services.sepay.nl/WECR")]
    public partial class CancelTransactionResult {
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)] public string status;
        [global::System.Xml.Serialization.XmlElementAttribute(Order=1)] public string message;
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartTransactionRequest {
        /// <summary>
        /// With IsWrapped=false there is no wrapper element: the TransactionRequest itself becomes
        /// the body's root element, named StartTransaction in the service namespace by this
        /// attribute.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="StartTransaction", Namespace="https://services.sepay.nl/WECR", Order=0)]
        public TransactionRequest StartTransaction;
        /// <summary>
        /// WCF's message formatter can create the message through the parameterless constructor;
        /// the client methods use the one-argument form.
        /// </summary>
        public StartTransactionRequest() { }
        public StartTransactionRequest(TransactionRequest StartTransaction) { this.StartTransaction = StartTransaction; }
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartTransactionResponse1 {
        /// <summary>
        /// No Name is given, so the reply's body element is matched under the member's own name,
        /// StartTransactionResponse, in the service namespace.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://services.sepay.nl/WECR", Order=0)]
        public StartTransactionResponse StartTransactionResponse;
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetTransactionStatusRequest {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetTransactionStatus", Namespace="https://services.sepay.nl/WECR", Order=0)]
        public TransactionRequest GetTransactionStatus;
        public GetTransactionStatusRequest() { }
        public GetTransactionStatusRequest(TransactionRequest GetTransactionStatus) { this.GetTransactionStatus = GetTransactionStatus; }
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetTransactionStatusResponse1 {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://services.sepay.nl/WECR", Order=0)]
        public GetTransactionStatusResponse GetTransactionStatusResponse;
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CancelTransactionRequest {
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="CancelTransaction", Namespace="https://services.sepay.nl/WECR", Order=0)]
        public TransactionRequest CancelTransaction;
        public CancelTransactionRequest() { }
        public CancelTransactionRequest(TransactionRequest CancelTransaction) { this.CancelTransaction = CancelTransaction; }
    }

    [global::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CancelTransactionResponse {
        /// <summary>
        /// Name overrides the member name: the body element read from the reply is
        /// CancelTransactionResponse, while the field that holds it is called
        /// CancelTransactionResult.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="CancelTransactionResponse", Namespace="https://services.sepay.nl/WECR", Order=0)]
        public CancelTransactionResult CancelTransactionResult;
    }

    public partial class SEPAYWirelessECRSoapClient : global::System.ServiceModel.ClientBase<SEPAYWirelessECRSoap>, SEPAYWirelessECRSoap {

        /// <summary>
        /// Binding and endpoint address go straight to ClientBase, which builds the channel from
        /// them, so transport, security and time-outs are whatever the caller's binding sets.
        /// </summary>
        public SEPAYWirelessECRSoapClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        /// <summary>
        /// The explicit interface implementations forward the message to base.Channel, the typed
        /// proxy that ClientBase creates. They are reachable only through a SEPAYWirelessECRSoap
        /// reference.
        /// </summary>
        StartTransactionResponse1 SEPAYWirelessECRSoap.StartTransaction(StartTransactionRequest request) {
            return base.Channel.StartTransaction(request);
        }

        public StartTransactionResponse StartTransaction(int type, string apiVersion, string login, string sid, string transactionref, string receiptno, decimal amount, byte[] signature) {
            // Example: an amount of 12.50m yields an amount element of 12.50 in the
            // StartTransaction body, because amountSpecified is forced to true here.
            StartTransactionRequest inValue = new StartTransactionRequest(new TransactionRequest { type = type, apiVersion = apiVersion, login = login, sid = sid, transactionref = transactionref, receiptno = receiptno, amount = amount, amountSpecified = true, signature = signature });
            // Casting this to the interface is what reaches the explicit implementation above;
            // only the inner StartTransactionResponse is returned, without its message wrapper.
            return ((SEPAYWirelessECRSoap)(this)).StartTransaction(inValue).StartTransactionResponse;
        }

        /// <summary>
        /// The Task-based variants return the whole wrapper message, so a caller awaiting them
        /// unwraps the body itself.
        /// </summary>
        global::System.Threading.Tasks.Task<StartTransactionResponse1> SEPAYWirelessECRSoap.StartTransactionAsync(StartTransactionRequest request) {
            return base.Channel.StartTransactionAsync(request);
        }

        GetTransactionStatusResponse1 SEPAYWirelessECRSoap.GetTransactionStatus(GetTransactionStatusRequest request) {
            return base.Channel.GetTransactionStatus(request);
        }

        public GetTransactionStatusResponse GetTransactionStatus(int type, string apiVersion, string login, string sid, string transactionref, byte[] signature) {
            // receiptno stays null and amountSpecified false, so neither a receipt number nor an
            // amount goes on the wire for a status query.
            GetTransactionStatusRequest inValue = new GetTransactionStatusRequest(new TransactionRequest { type = type, apiVersion = apiVersion, login = login, sid = sid, transactionref = transactionref, signature = signature });
            return ((SEPAYWirelessECRSoap)(this)).GetTransactionStatus(inValue).GetTransactionStatusResponse;
        }

        global::System.Threading.Tasks.Task<GetTransactionStatusResponse1> SEPAYWirelessECRSoap.GetTransactionStatusAsync(GetTransactionStatusRequest request) {
            return base.Channel.GetTransactionStatusAsync(request);
        }

        CancelTransactionResponse SEPAYWirelessECRSoap.CancelTransaction(CancelTransactionRequest request) {
            return base.Channel.CancelTransaction(request);
        }

        public CancelTransactionResult CancelTransaction(int type, string apiVersion, string login, string sid, string transactionref, byte[] signature) {
            CancelTransactionRequest inValue = new CancelTransactionRequest(new TransactionRequest { type = type, apiVersion = apiVersion, login = login, sid = sid, transactionref = transactionref, signature = signature });
            // Returns the inner CancelTransactionResult, whose status and message strings reach
            // the caller unread.
            return ((SEPAYWirelessECRSoap)(this)).CancelTransaction(inValue).CancelTransactionResult;
        }

        global::System.Threading.Tasks.Task<CancelTransactionResponse> SEPAYWirelessECRSoap.CancelTransactionAsync(CancelTransactionRequest request) {
            return base.Channel.CancelTransactionAsync(request);
        }
    }
}

#pragma warning restore 1591
