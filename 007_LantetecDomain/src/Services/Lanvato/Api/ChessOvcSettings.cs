/*
 * Holds the settings for the card counter service: web and REST base URLs, merchant code, cash
 * register id and reader serial number, each with a default. They are kept as XML in one fixed
 * file: Load reads it when it exists and otherwise returns the defaults, and Save writes the
 * current values over it.
 */
using System.IO;
using System.Xml.Serialization;

namespace Lantetec.Domain.Services.Lanvato.Api
{
    [XmlRoot]
    [System.Serializable()]
    public class ChessOvcSettings
    {

        [XmlElement]
        public string WebUrl { get; set; } = "https://counter-test.example/";

        [XmlElement]
        public string RestUrl { get; set; } = "https://counter-test.example/ovhost/rest";

        [XmlElement]
        public string MerchantCode { get; set; } = "Alvono";


        [XmlElement]
        public string CashRegisterId { get; set; } = "ALVONOACC01";


        [XmlElement]
        public string ReaderSerialNumber { get; set; } = "ALVONOACC01";


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build the object when loading.
        /// </summary>
        public ChessOvcSettings()
        {

        }

        /// <summary>
        /// True only when all five settings are non-empty; a null or empty value in any one of them
        /// makes it false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(WebUrl) &&
                       !string.IsNullOrEmpty(RestUrl) &&
                       !string.IsNullOrEmpty(MerchantCode) &&
                       !string.IsNullOrEmpty(CashRegisterId) &&
                       !string.IsNullOrEmpty(ReaderSerialNumber);
            }
        }

        /// <summary>
        /// Neither call creates folders, so the target folder must already exist or the write
        /// throws.
        /// </summary>
        public void Save()
        {
            var serializerObj = new XmlSerializer(typeof(ChessOvcSettings));

            if (!File.Exists("c:/usbreader/QChessOvcSettings.xml"))
            {
                File.Create("c:/usbreader/QChessOvcSettings.xml").Dispose();
            }

            // Dumps the serialized object into an XML file
            using (var stream = new StreamWriter("c:/usbreader/QChessOvcSettings.xml"))
            {
                serializerObj.Serialize(stream, this);
            }
        }

        public static ChessOvcSettings Load()
        {
            // the settings Save() keeps, else the defaults
            return File.Exists("c:/usbreader/QChessOvcSettings.xml") ? DeserializeToObject("c:/usbreader/QChessOvcSettings.xml") : new ChessOvcSettings();
        }

        private static ChessOvcSettings DeserializeToObject(string filepath)
        {
            var serializer1 = new XmlSerializer(typeof(ChessOvcSettings));
            using (var r = new StreamReader(filepath))
            {
                var json = (ChessOvcSettings)serializer1.Deserialize(r);
                return json;
            }
        }
    }
}
