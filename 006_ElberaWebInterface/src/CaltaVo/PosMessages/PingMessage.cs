/*
 * Defines the empty pingRequest and pingResponse root elements; having no members, they are read
 * and written as bare elements.
 */
namespace CaltaVo.PosMessages
{
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("pingRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class PingRequest
    {
    }

    [XmlType(Namespace = "http://www.elbera.com/pos"), XmlRoot("pingResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class PingResponse
    {
    }
}
