/*
 * Request body that names only the printer to use.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class GetDocumentRequest
    {
        public Printer printer { get; set; }
    }
}
