/*
 * Wraps a single FixDocument correction in one request body.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class UpdateDocumentsRequest
    {
        public FixDocument fixDocument { get; set; }
    }
}
