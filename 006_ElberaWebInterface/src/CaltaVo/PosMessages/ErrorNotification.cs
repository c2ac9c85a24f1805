/*
 * Maps the errorNotification XML message, with unqualified errorCode and errorText child elements,
 * for XmlSerializer.
 */
namespace CaltaVo.PosMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("errorNotification", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class ErrorNotification
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string errorCode { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string errorText { get; set; }
    }
}
