/*
 * Status reply pairing a document flagged for fixing with an error that has a numeric code, a
 * type, a message and a detail.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class EkasaStatus
    {
        public Document documentToFix { get; set; }
        public EkasaError error { get; set; }
    }

    public class EkasaError
    {
        public int errorCode { get; set; }

        public string errorType { get; set; }

        public string message { get; set; }

        public string detail { get; set; }
    }
}
