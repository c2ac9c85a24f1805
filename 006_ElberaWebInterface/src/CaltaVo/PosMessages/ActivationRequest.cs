namespace CaltaVo.PosMessages
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("activationRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class ActivationRequest
    {

        private string posIdField;

        private LanguageType languageField;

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
        public LanguageType language
        {
            get
            {
                return this.languageField;
            }
            set
            {
                this.languageField = value;
            }
        }
    }


}
