/*
 * Reply carrying a status and either one document or several, plus a warning. errorMessage is read
 * from the JSON field error.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class DocumentResponse
    {
        public EkasaStatus ekasaStatus { get; set; }

        public Document document { get; set; }

        public Document[] documents { get; set; }

        public string warning { get; set; }

        [JsonProperty("error")]
        public string errorMessage { get; set; }
    }
}
