namespace CaltaVo.PosMessages {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elbera.com/pos")]
    public partial class TerminalApplicationConfigData {
        private byte[] aidField;
        
        private string brandField;
        
        private ushort readerTechnologyField;
        
        private bool readerTechnologyFieldSpecified;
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
        public string brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort readerTechnology {
            get {
                return this.readerTechnologyField;
            }
            set {
                this.readerTechnologyField = value;
            }
        }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool readerTechnologySpecified {
            get {
                return this.readerTechnologyFieldSpecified;
            }
            set {
                this.readerTechnologyFieldSpecified = value;
            }
        }
    }
}
