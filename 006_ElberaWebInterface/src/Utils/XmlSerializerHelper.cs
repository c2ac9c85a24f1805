/*
 * Converts request objects to XML text and parses replies back, using XmlSerializer. Serialization
 * declares the vcs-pos and vcs-device prefixes, so elements in those namespaces carry them.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CaltaVo.Utils
{
    public static class XmlSerializerHelper
    {
        public static string SerializeObject<T>(T toSerialize)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("vcs-pos", "http://www.elbera.com/pos");
            ns.Add("vcs-device", "http://www.elbera.com/device");

            // Uses the runtime type, so a derived object is serialized with its own members.
            XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());

            using (var textWriter = new Utf8StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize, ns);
                return textWriter.ToString();
            }
        }

        public static T Deserialize<T>(string fromData)
        {
            var serializer = new XmlSerializer(typeof(T));

            using (TextReader textReader = new StringReader(fromData))
            using (XmlReader xmlReader = XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }
    }
}
