namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    public partial class Ep2TerminalConfigData {
        private byte[] addTrmCapField;
        
        private string autoDeclRefField;
        
        private string cardRdTypeField;
        
        private CommunicationAddress commAddrGateWayField;
        
        private CommunicationAddress commAddrPMSField;
        
        private CommunicationAddress commAddrSCConfField;
        
        private string ctlessIndField;
        
        private string dataSubmMaxRetryField;
        
        private string dSubField;
        
        private string dataSubmRetryDelField;
        
        private string dataSubmTimeField;
        
        private string dataSubmTriggField;
        
        private string dataTransMaxRetryField;
        
        private string dataTransRetryDelField;
        
        private string dataTransTimeField;
        
        private string dataTransTriggField;
        
        private string dccProviderField;
        
        private string defTrxCurrCField;
        
        private string maxStorField;
        
        private string mctIdField;
        
        private string phonePrfxField;
        
        private string pmsIdField;
        
        private byte[] pmsPubKeyField;
        
        private string revRetryDelayField;
        
        private string scConfTimeField;
        
        private string scIdField;
        
        private string scIntConfField;
        
        private byte[] scPubKeyField;
        
        private Ep2CtlessTrmCapPerKernel[] setCtlessTrmCapField;
        
        private byte[] statKeyPANRctField;
        
        private string submIntField;
        
        private string suppPhoneField;
        
        private byte[] trmCapField;
        
        private string trmCntryCField;
        
        private string trmIDField;
        
        private string trmLngField;
        
        private byte[] trmRMCapField;
        
        private byte[] trmTrxFctCapField;
        
        private string trmTypeField;
        
        private string toDataSubSrvField;
        
        private string toInitSrvField;
        
        private string toAuthSrvField;
        
        private string toCardInField;
        
        private string toCardRemField;
        
        private string toConfTrxField;
        
        private string toDatEntryField;
        
        private string toFBField;
        
        private string toICCField;
        
        private string toPMSField;
        
        private string toPosTrxRqField;
        
        private string toRmdrField;
        
        private string toSCReqField;
        
        private string toTrxTransField;
        
        private string trxTransLimField;
        
        private string trxSubmLimField;
        
        private string transIntField;
        
        private string usrRetryCntField;
        
        private string versSWField;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] addTrmCap {
            get {
                return this.addTrmCapField;
            }
            set {
                this.addTrmCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string autoDeclRef {
            get {
                return this.autoDeclRefField;
            }
            set {
                this.autoDeclRefField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cardRdType {
            get {
                return this.cardRdTypeField;
            }
            set {
                this.cardRdTypeField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CommunicationAddress commAddrGateWay {
            get {
                return this.commAddrGateWayField;
            }
            set {
                this.commAddrGateWayField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CommunicationAddress commAddrPMS {
            get {
                return this.commAddrPMSField;
            }
            set {
                this.commAddrPMSField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CommunicationAddress commAddrSCConf {
            get {
                return this.commAddrSCConfField;
            }
            set {
                this.commAddrSCConfField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctlessInd {
            get {
                return this.ctlessIndField;
            }
            set {
                this.ctlessIndField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataSubmMaxRetry {
            get {
                return this.dataSubmMaxRetryField;
            }
            set {
                this.dataSubmMaxRetryField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dSub {
            get {
                return this.dSubField;
            }
            set {
                this.dSubField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataSubmRetryDel {
            get {
                return this.dataSubmRetryDelField;
            }
            set {
                this.dataSubmRetryDelField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataSubmTime {
            get {
                return this.dataSubmTimeField;
            }
            set {
                this.dataSubmTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataSubmTrigg {
            get {
                return this.dataSubmTriggField;
            }
            set {
                this.dataSubmTriggField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataTransMaxRetry {
            get {
                return this.dataTransMaxRetryField;
            }
            set {
                this.dataTransMaxRetryField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataTransRetryDel {
            get {
                return this.dataTransRetryDelField;
            }
            set {
                this.dataTransRetryDelField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataTransTime {
            get {
                return this.dataTransTimeField;
            }
            set {
                this.dataTransTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataTransTrigg {
            get {
                return this.dataTransTriggField;
            }
            set {
                this.dataTransTriggField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dccProvider {
            get {
                return this.dccProviderField;
            }
            set {
                this.dccProviderField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string defTrxCurrC {
            get {
                return this.defTrxCurrCField;
            }
            set {
                this.defTrxCurrCField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string maxStor {
            get {
                return this.maxStorField;
            }
            set {
                this.maxStorField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mctId {
            get {
                return this.mctIdField;
            }
            set {
                this.mctIdField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string phonePrfx {
            get {
                return this.phonePrfxField;
            }
            set {
                this.phonePrfxField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pmsId {
            get {
                return this.pmsIdField;
            }
            set {
                this.pmsIdField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] pmsPubKey {
            get {
                return this.pmsPubKeyField;
            }
            set {
                this.pmsPubKeyField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string revRetryDelay {
            get {
                return this.revRetryDelayField;
            }
            set {
                this.revRetryDelayField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string scConfTime {
            get {
                return this.scConfTimeField;
            }
            set {
                this.scConfTimeField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string scId {
            get {
                return this.scIdField;
            }
            set {
                this.scIdField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string scIntConf {
            get {
                return this.scIntConfField;
            }
            set {
                this.scIntConfField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] scPubKey {
            get {
                return this.scPubKeyField;
            }
            set {
                this.scPubKeyField = value;
            }
        }
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ep2CtlessTrmCapPerKnl", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public Ep2CtlessTrmCapPerKernel[] setCtlessTrmCap {
            get {
                return this.setCtlessTrmCapField;
            }
            set {
                this.setCtlessTrmCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] statKeyPANRct {
            get {
                return this.statKeyPANRctField;
            }
            set {
                this.statKeyPANRctField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string submInt {
            get {
                return this.submIntField;
            }
            set {
                this.submIntField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string suppPhone {
            get {
                return this.suppPhoneField;
            }
            set {
                this.suppPhoneField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] trmCap {
            get {
                return this.trmCapField;
            }
            set {
                this.trmCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trmCntryC {
            get {
                return this.trmCntryCField;
            }
            set {
                this.trmCntryCField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trmID {
            get {
                return this.trmIDField;
            }
            set {
                this.trmIDField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trmLng {
            get {
                return this.trmLngField;
            }
            set {
                this.trmLngField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] trmRMCap {
            get {
                return this.trmRMCapField;
            }
            set {
                this.trmRMCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] trmTrxFctCap {
            get {
                return this.trmTrxFctCapField;
            }
            set {
                this.trmTrxFctCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trmType {
            get {
                return this.trmTypeField;
            }
            set {
                this.trmTypeField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toDataSubSrv {
            get {
                return this.toDataSubSrvField;
            }
            set {
                this.toDataSubSrvField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toInitSrv {
            get {
                return this.toInitSrvField;
            }
            set {
                this.toInitSrvField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toAuthSrv {
            get {
                return this.toAuthSrvField;
            }
            set {
                this.toAuthSrvField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toCardIn {
            get {
                return this.toCardInField;
            }
            set {
                this.toCardInField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toCardRem {
            get {
                return this.toCardRemField;
            }
            set {
                this.toCardRemField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toConfTrx {
            get {
                return this.toConfTrxField;
            }
            set {
                this.toConfTrxField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toDatEntry {
            get {
                return this.toDatEntryField;
            }
            set {
                this.toDatEntryField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toFB {
            get {
                return this.toFBField;
            }
            set {
                this.toFBField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toICC {
            get {
                return this.toICCField;
            }
            set {
                this.toICCField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toPMS {
            get {
                return this.toPMSField;
            }
            set {
                this.toPMSField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toPosTrxRq {
            get {
                return this.toPosTrxRqField;
            }
            set {
                this.toPosTrxRqField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toRmdr {
            get {
                return this.toRmdrField;
            }
            set {
                this.toRmdrField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toSCReq {
            get {
                return this.toSCReqField;
            }
            set {
                this.toSCReqField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string toTrxTrans {
            get {
                return this.toTrxTransField;
            }
            set {
                this.toTrxTransField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trxTransLim {
            get {
                return this.trxTransLimField;
            }
            set {
                this.trxTransLimField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trxSubmLim {
            get {
                return this.trxSubmLimField;
            }
            set {
                this.trxSubmLimField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transInt {
            get {
                return this.transIntField;
            }
            set {
                this.transIntField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string usrRetryCnt {
            get {
                return this.usrRetryCntField;
            }
            set {
                this.usrRetryCntField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string versSW {
            get {
                return this.versSWField;
            }
            set {
                this.versSWField = value;
            }
        }
    }
}
