namespace CaltaVo.DeviceMessages {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/device")]
    [System.Xml.Serialization.XmlRootAttribute("manorTrxModificationRequest", Namespace="http://www.elbera.com/device", IsNullable=false)]
    public class ManorTrxModificationRequest {
        
        private string panField;
        
        private string applicationExpirationDateField;
        
        private string cardholderNameField;
        
        private byte brCodeField;
        
        private byte[] track3DataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pan {
            get {
                return this.panField;
            }
            set {
                this.panField = value;
            }
        }
        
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
        public string cardholderName {
            get {
                return this.cardholderNameField;
            }
            set {
                this.cardholderNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte brCode {
            get {
                return this.brCodeField;
            }
            set {
                this.brCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] track3Data {
            get {
                return this.track3DataField;
            }
            set {
                this.track3DataField = value;
            }
        }
    }
}
