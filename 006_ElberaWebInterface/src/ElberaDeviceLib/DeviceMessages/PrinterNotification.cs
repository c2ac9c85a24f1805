/*
 * Maps printerNotification with both receipt texts: the cardholder receipt as a plain string
 * element, the merchant receipt as its own type.
 */
namespace CaltaVo.DeviceMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/device"), XmlRoot("printerNotification", Namespace = "http://www.elbera.com/device", IsNullable = false)]
    public class PrinterNotification
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string cardholderReceipt { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public MerchantReceipt merchantReceipt { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/device")]
    public class MerchantReceipt
    {
        /// <summary>
        /// XmlText makes Value the element's text content, not a child element.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
