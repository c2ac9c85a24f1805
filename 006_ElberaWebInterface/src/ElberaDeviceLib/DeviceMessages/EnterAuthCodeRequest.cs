namespace CaltaVo.DeviceMessages {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/device")]
    [System.Xml.Serialization.XmlRootAttribute("manorEnterAuthCodeRequest", Namespace="http://www.elbera.com/device", IsNullable=false)]
    public class EnterAuthCodeRequest {
        
        private Display displayField;
        
        private string timeoutField;
        
        private string timeoutReminderField;
        
        private DisplayType displayTypeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Display display {
            get {
                return this.displayField;
            }
            set {
                this.displayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string timeout {
            get {
                return this.timeoutField;
            }
            set {
                this.timeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string timeoutReminder {
            get {
                return this.timeoutReminderField;
            }
            set {
                this.timeoutReminderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DisplayType displayType {
            get {
                return this.displayTypeField;
            }
            set {
                this.displayTypeField = value;
            }
        }
    }
}
