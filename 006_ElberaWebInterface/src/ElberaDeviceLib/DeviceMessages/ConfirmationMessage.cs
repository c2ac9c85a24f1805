/*
 * Maps the device confirmation exchange: an empty confirmationRequest root and a
 * confirmationResponse whose one child, result, is a byte written as an unqualified element.
 */
namespace CaltaVo.DeviceMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/device"), XmlRoot("confirmationRequest", Namespace = "http://www.elbera.com/device", IsNullable = false)]
    public class ConfirmationRequest
    {
    }

    [XmlType(Namespace = "http://www.elbera.com/device"), XmlRoot("confirmationResponse", Namespace = "http://www.elbera.com/device", IsNullable = false)]
    public class ConfirmationResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public byte result { get; set; }
    }
}
