/*
 * Wraps an untyped filter object, which is serialised in whatever shape it holds.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class GetOfflineDocumentsRequest
    {
        public object offlineDocumentsFilter { get; set; }
    }
}
