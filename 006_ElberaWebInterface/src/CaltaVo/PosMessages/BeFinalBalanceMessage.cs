namespace CaltaVo.PosMessages
{
    using System.Xml.Serialization;
    using CaltaVo.Messages;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("beFinalBalanceRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class BeFinalBalanceRequest
    {

        private string posIdField;

        private uint trxSyncNumberField;

        private bool trxSyncNumberFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId
        {
            get
            {
                return this.posIdField;
            }
            set
            {
                this.posIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint trxSyncNumber
        {
            get
            {
                return this.trxSyncNumberField;
            }
            set
            {
                this.trxSyncNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool trxSyncNumberSpecified
        {
            get
            {
                return this.trxSyncNumberFieldSpecified;
            }
            set
            {
                this.trxSyncNumberFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("beFinalBalanceResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class BeFinalBalanceResponse : CommonXmlAttribute
    {

        private uint trxSyncNumberField;

        private bool trxSyncNumberFieldSpecified;

        public uint trxSyncNumber
        {
            get
            {
                return this.trxSyncNumberField;
            }
            set
            {
                this.trxSyncNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool trxSyncNumberSpecified
        {
            get
            {
                return this.trxSyncNumberFieldSpecified;
            }
            set
            {
                this.trxSyncNumberFieldSpecified = value;
            }
        }
    }


}
