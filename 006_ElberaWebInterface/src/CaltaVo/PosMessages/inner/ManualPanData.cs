namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    public partial class ManualPanData {
        private string applicationExpirationDateField;
        
        private string pANField;
        
        private string cvc2Field;
        
        private string panTokenField;
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string applicationExpirationDate {
            get {
                return this.applicationExpirationDateField;
            }
            set {
                this.applicationExpirationDateField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PAN {
            get {
                return this.pANField;
            }
            set {
                this.pANField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cvc2 {
            get {
                return this.cvc2Field;
            }
            set {
                this.cvc2Field = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string panToken {
            get {
                return this.panTokenField;
            }
            set {
                this.panTokenField = value;
            }
        }
    }
}
