/*
 * Maps displayNotification, which wraps a display element holding the text lines.
 */
namespace CaltaVo.DeviceMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/device"), XmlRoot("displayNotification", Namespace = "http://www.elbera.com/device", IsNullable = false)]
    public class DisplayNotification
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public Display display { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/device")]
    public class Display
    {
        /// <summary>
        /// Each string is written as its own line element directly under display, in array order.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string[] line { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/device")]
    public enum DisplayType
    {
        /// <summary>
        /// XML values 1 and 2 map to these members.
        /// </summary>
        [XmlEnum("1")]
        Item1,

        [XmlEnum("2")]
        Item2,
    }
}
