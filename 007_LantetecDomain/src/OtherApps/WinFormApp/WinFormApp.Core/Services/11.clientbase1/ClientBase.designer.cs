#pragma warning disable 1591

namespace Alvono.Mobile.POS.EftDevices.Sepay {
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="https://services.sepay.nl/WECR", ConfigurationName="Alvono.Mobile.POS.EftDevices.Sepay.SEPAYWirelessECRSoap", Name="SEPAY Wireless ECRSoap")]
    public interface SEPAYWirelessECRSoap {
        
        // CODEGEN: Generating message contract since the operation StartTransaction is neither RPC nor document wrapped.
        /// <remarks/>
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/StartTransaction", ReplyAction="*")]
        [global::System.ServiceModel.XmlSerializerFormatAttribute()]
        StartTransactionResponse1 StartTransaction(StartTransactionRequest request);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/StartTransaction", ReplyAction="*")]
        global::System.Threading.Tasks.Task<StartTransactionResponse1> StartTransactionAsync(StartTransactionRequest request);
        
        // CODEGEN: Generating message contract since the operation GetTransactionStatus is neither RPC nor document wrapped.
        /// <remarks/>
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/GetTransactionStatus", ReplyAction="*")]
        [global::System.ServiceModel.XmlSerializerFormatAttribute()]
        GetTransactionStatusResponse1 GetTransactionStatus(GetTransactionStatusRequest request);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/GetTransactionStatus", ReplyAction="*")]
        global::System.Threading.Tasks.Task<GetTransactionStatusResponse1> GetTransactionStatusAsync(GetTransactionStatusRequest request);
        
        // CODEGEN: Generating message contract since the operation CancelTransaction is neither RPC nor document wrapped.
        /// <remarks/>
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/CancelTransaction", ReplyAction="*")]
        [global::System.ServiceModel.XmlSerializerFormatAttribute()]
        CancelTransactionResponse CancelTransaction(CancelTransactionRequest request);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="https://services.sepay.nl/WECR/CancelTransaction", ReplyAction="*")]
        global::System.Threading.Tasks.Task<CancelTransactionResponse> CancelTransactionAsync(CancelTransactionRequest request);
    }
}

#pragma warning restore 1591
