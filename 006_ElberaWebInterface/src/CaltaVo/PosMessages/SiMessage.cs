/*
 * Maps four XML roots for XmlSerializer: the siConfig and siInit requests each carry a posId child
 * element, and their responses have no members, so only the root element is read or written.
 */
namespace CaltaVo.PosMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("siConfigRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class SiConfigRequest
    {
        /// <summary>
        /// Written as an unqualified posId element; left out when null.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string posId { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("siConfigResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class SiConfigResponse
    {
    }

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("siInitRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class SiInitRequest
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string posId { get; set; }
    }

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("siInitResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class SiInitResponse
    {
    }
}
