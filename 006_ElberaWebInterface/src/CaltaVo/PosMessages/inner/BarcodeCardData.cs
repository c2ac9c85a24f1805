namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    public partial class BarcodeCardData {
        private byte[] aidField;
        
        private string paymentTokenField;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] aid {
            get {
                return this.aidField;
            }
            set {
                this.aidField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string paymentToken {
            get {
                return this.paymentTokenField;
            }
            set {
                this.paymentTokenField = value;
            }
        }
    }
}
