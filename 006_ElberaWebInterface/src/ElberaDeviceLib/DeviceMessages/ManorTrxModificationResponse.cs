namespace CaltaVo.DeviceMessages {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/device")]
    [System.Xml.Serialization.XmlRootAttribute("manorTrxModificationResponse", Namespace="http://www.elbera.com/device", IsNullable=false)]
    public class ManorTrxModificationResponse {
        
        private ulong amountField;
        
        private bool amountFieldSpecified;
        
        private string panField;
        
        private bool forceOnlineField;
        
        private bool forceOnlineFieldSpecified;
        
        private byte modResultField;
        
        private bool modResultFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountSpecified {
            get {
                return this.amountFieldSpecified;
            }
            set {
                this.amountFieldSpecified = value;
            }
        }
        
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
        public bool forceOnline {
            get {
                return this.forceOnlineField;
            }
            set {
                this.forceOnlineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool forceOnlineSpecified {
            get {
                return this.forceOnlineFieldSpecified;
            }
            set {
                this.forceOnlineFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte modResult {
            get {
                return this.modResultField;
            }
            set {
                this.modResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool modResultSpecified {
            get {
                return this.modResultFieldSpecified;
            }
            set {
                this.modResultFieldSpecified = value;
            }
        }
    }
}
