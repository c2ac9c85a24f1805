/*
 * Describes the XML form of a device error notification: an errorNotification root in the device
 * namespace holding a card id, an error code and error text. It also carries the optional vcs-pos
 * and vcs-device attributes shared through CommonXmlAttribute.
 */
namespace CaltaVo.Messages
{
    using System.Xml.Serialization;


    public class CommonXmlAttribute
    {
        [XmlAttribute(AttributeName = "vcs-pos")]
        public string VcsPosNamespace { get; set; }
        [XmlAttribute(AttributeName = "vcs-device")]
        public string VcsDeviceNamespace { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/device"), XmlRoot("errorNotification", Namespace = "http://www.elbera.com/device", IsNullable = false)]
    public class DeviceErrorNotification : CommonXmlAttribute
    {
        /// <summary>
        /// An empty Namespace writes and reads these child elements unqualified, while the root
        /// element stays in the device namespace.
        /// </summary>
        [XmlElement(ElementName = "cardId", Namespace = "")]
        public string CardId { get; set; }

        [XmlElement(ElementName = "errorCode", Namespace = "")]
        public string ErrorCode { get; set; }

        [XmlElement(ElementName = "errorText", Namespace = "")]
        public string ErrorText { get; set; }
    }
}
