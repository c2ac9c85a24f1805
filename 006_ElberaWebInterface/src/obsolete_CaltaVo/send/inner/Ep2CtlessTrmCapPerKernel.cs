namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    public partial class Ep2CtlessTrmCapPerKernel {
        private byte[] ctlessAddTrmCapField;
        
        private string ctlessDataExchangeFlagField;
        
        private string ctlessKnlIDField;
        
        private string ctlessKnlVersField;
        
        private byte[] ctlessTrmCapField;
        
        private string ctlessTrxModeField;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] ctlessAddTrmCap {
            get {
                return this.ctlessAddTrmCapField;
            }
            set {
                this.ctlessAddTrmCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctlessDataExchangeFlag {
            get {
                return this.ctlessDataExchangeFlagField;
            }
            set {
                this.ctlessDataExchangeFlagField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctlessKnlID {
            get {
                return this.ctlessKnlIDField;
            }
            set {
                this.ctlessKnlIDField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctlessKnlVers {
            get {
                return this.ctlessKnlVersField;
            }
            set {
                this.ctlessKnlVersField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] ctlessTrmCap {
            get {
                return this.ctlessTrmCapField;
            }
            set {
                this.ctlessTrmCapField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctlessTrxMode {
            get {
                return this.ctlessTrxModeField;
            }
            set {
                this.ctlessTrxModeField = value;
            }
        }
    }
}
