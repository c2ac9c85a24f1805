namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("reprintReceiptRequest", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class ReprintReceiptRequest {
        
        private string posIdField;
        
        private ReceiptType typeField;
        
        private bool typeFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ReceiptType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("cancelReservationResponse", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class CancelReservationResponse {
        
        private string acquirerIdField;
        
        private ulong amountAuthField;
        
        private bool amountAuthFieldSpecified;
        
        private CurrencyType amountAuthCurrField;
        
        private bool amountAuthCurrFieldSpecified;
        
        private ushort ep2AuthResultField;
        
        private bool ep2AuthResultFieldSpecified;
        
        private string ep2TrmIdField;
        
        private uint ep2TrxSeqCntField;
        
        private byte resultField;
        
        private string transactionTimeField;
        
        private ulong transactionRefNumberField;
        
        private bool transactionRefNumberFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string acquirerId {
            get {
                return this.acquirerIdField;
            }
            set {
                this.acquirerIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong amountAuth {
            get {
                return this.amountAuthField;
            }
            set {
                this.amountAuthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountAuthSpecified {
            get {
                return this.amountAuthFieldSpecified;
            }
            set {
                this.amountAuthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CurrencyType amountAuthCurr {
            get {
                return this.amountAuthCurrField;
            }
            set {
                this.amountAuthCurrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountAuthCurrSpecified {
            get {
                return this.amountAuthCurrFieldSpecified;
            }
            set {
                this.amountAuthCurrFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort ep2AuthResult {
            get {
                return this.ep2AuthResultField;
            }
            set {
                this.ep2AuthResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ep2AuthResultSpecified {
            get {
                return this.ep2AuthResultFieldSpecified;
            }
            set {
                this.ep2AuthResultFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ep2TrmId {
            get {
                return this.ep2TrmIdField;
            }
            set {
                this.ep2TrmIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint ep2TrxSeqCnt {
            get {
                return this.ep2TrxSeqCntField;
            }
            set {
                this.ep2TrxSeqCntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionTime {
            get {
                return this.transactionTimeField;
            }
            set {
                this.transactionTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong transactionRefNumber {
            get {
                return this.transactionRefNumberField;
            }
            set {
                this.transactionRefNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transactionRefNumberSpecified {
            get {
                return this.transactionRefNumberFieldSpecified;
            }
            set {
                this.transactionRefNumberFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("configDataResponse", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class ConfigDataResponse {
        
        private AcquirerData[] acquirerDataListField;
        
        private Ep2TerminalConfigData ep2TcdField;
        
        private string ep2VersionField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("acquirerData", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public AcquirerData[] acquirerDataList {
            get {
                return this.acquirerDataListField;
            }
            set {
                this.acquirerDataListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Ep2TerminalConfigData ep2Tcd {
            get {
                return this.ep2TcdField;
            }
            set {
                this.ep2TcdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ep2Version {
            get {
                return this.ep2VersionField;
            }
            set {
                this.ep2VersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("cancelReservationRequest", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class CancelReservationRequest {
        
        private string posIdField;
        
        private string acquirerIdField;
        
        private ulong transactionRefNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string acquirerId {
            get {
                return this.acquirerIdField;
            }
            set {
                this.acquirerIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong transactionRefNumber {
            get {
                return this.transactionRefNumberField;
            }
            set {
                this.transactionRefNumberField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("checkCouponIdRequest", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class CheckCouponIdRequest {
        
        private string posIdField;
        
        private ulong couponIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong couponId {
            get {
                return this.couponIdField;
            }
            set {
                this.couponIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("pinpadInformationResponse", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class PinpadInformationResponse {
        
        private string terminalIdField;
        
        private string vpjSoftwareVersionField;
        
        private string serialNumberField;
        
        private string hardwareTypeField;
        
        private string simCardNumberField;
        
        private string logLevelField;
        
        private string vcsIpAddrField;
        
        private string vcsIpPortField;
        
        private string vcsConnectTimeoutField;
        
        private string vcsInactiveTimeoutField;
        
        private string pinpadLocalTimeField;
        
        private string nextContactTimeField;
        
        private string pinpadRunningTimeField;
        
        private string freeRamMemoryField;
        
        private string freeFlashMemoryField;
        
        private string offlineTrxNumberField;
        
        private string offlineTrxAmountField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string terminalId {
            get {
                return this.terminalIdField;
            }
            set {
                this.terminalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string vpjSoftwareVersion {
            get {
                return this.vpjSoftwareVersionField;
            }
            set {
                this.vpjSoftwareVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string hardwareType {
            get {
                return this.hardwareTypeField;
            }
            set {
                this.hardwareTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string simCardNumber {
            get {
                return this.simCardNumberField;
            }
            set {
                this.simCardNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string logLevel {
            get {
                return this.logLevelField;
            }
            set {
                this.logLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string vcsIpAddr {
            get {
                return this.vcsIpAddrField;
            }
            set {
                this.vcsIpAddrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string vcsIpPort {
            get {
                return this.vcsIpPortField;
            }
            set {
                this.vcsIpPortField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string vcsConnectTimeout {
            get {
                return this.vcsConnectTimeoutField;
            }
            set {
                this.vcsConnectTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string vcsInactiveTimeout {
            get {
                return this.vcsInactiveTimeoutField;
            }
            set {
                this.vcsInactiveTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pinpadLocalTime {
            get {
                return this.pinpadLocalTimeField;
            }
            set {
                this.pinpadLocalTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nextContactTime {
            get {
                return this.nextContactTimeField;
            }
            set {
                this.nextContactTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pinpadRunningTime {
            get {
                return this.pinpadRunningTimeField;
            }
            set {
                this.pinpadRunningTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string freeRamMemory {
            get {
                return this.freeRamMemoryField;
            }
            set {
                this.freeRamMemoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string freeFlashMemory {
            get {
                return this.freeFlashMemoryField;
            }
            set {
                this.freeFlashMemoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string offlineTrxNumber {
            get {
                return this.offlineTrxNumberField;
            }
            set {
                this.offlineTrxNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string offlineTrxAmount {
            get {
                return this.offlineTrxAmountField;
            }
            set {
                this.offlineTrxAmountField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("taxFreeVoucherRequest", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class TaxFreeVoucherRequest {
        
        private string posIdField;
        
        private string operatorIdField;
        
        private string transactionTypeField;
        
        private string transactionDateField;
        
        private string transactionTimeField;
        
        private string invoiceNumberField;
        
        private string barcodeDataField;
        
        private string totalGrossAmountField;
        
        private string totalNetAmountField;
        
        private string totalVatAmountField;
        
        private InvoiceLineItems invoiceLineItemsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string operatorId {
            get {
                return this.operatorIdField;
            }
            set {
                this.operatorIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionType {
            get {
                return this.transactionTypeField;
            }
            set {
                this.transactionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionDate {
            get {
                return this.transactionDateField;
            }
            set {
                this.transactionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionTime {
            get {
                return this.transactionTimeField;
            }
            set {
                this.transactionTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string invoiceNumber {
            get {
                return this.invoiceNumberField;
            }
            set {
                this.invoiceNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string barcodeData {
            get {
                return this.barcodeDataField;
            }
            set {
                this.barcodeDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string totalGrossAmount {
            get {
                return this.totalGrossAmountField;
            }
            set {
                this.totalGrossAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string totalNetAmount {
            get {
                return this.totalNetAmountField;
            }
            set {
                this.totalNetAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string totalVatAmount {
            get {
                return this.totalVatAmountField;
            }
            set {
                this.totalVatAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InvoiceLineItems invoiceLineItems {
            get {
                return this.invoiceLineItemsField;
            }
            set {
                this.invoiceLineItemsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("taxFreeVoucherResponse", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class TaxFreeVoucherResponse {
        
        private string voucherNumberField;
        
        private string hostErrorDescField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string voucherNumber {
            get {
                return this.voucherNumberField;
            }
            set {
                this.voucherNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string hostErrorDesc {
            get {
                return this.hostErrorDescField;
            }
            set {
                this.hostErrorDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("taxFreeVoidVoucherRequest", Namespace="http://www.elbera.com/pos", IsNullable=false)]
    public partial class TaxFreeVoidVoucherRequest {
        
        private string posIdField;
        
        private string operatorIdField;
        
        private string voucherNumberField;
        
        private string voucherBarcodeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId {
            get {
                return this.posIdField;
            }
            set {
                this.posIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string operatorId {
            get {
                return this.operatorIdField;
            }
            set {
                this.operatorIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string voucherNumber {
            get {
                return this.voucherNumberField;
            }
            set {
                this.voucherNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string voucherBarcode {
            get {
                return this.voucherBarcodeField;
            }
            set {
                this.voucherBarcodeField = value;
            }
        }
    }
}
