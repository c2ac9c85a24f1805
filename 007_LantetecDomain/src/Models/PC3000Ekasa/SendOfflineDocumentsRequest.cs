/*
 * Carries a single integer limit for sending offline documents.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class SendOfflineDocumentsRequest
    {
        public int limit { get; set; }
    }
}
