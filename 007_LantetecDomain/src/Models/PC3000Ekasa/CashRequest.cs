/*
 * Request body with an external id, a target printer, an optional amount and a remark.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public class CashRequest
    {
        public string externalId { get; set; }
        public Printer printer { get; set; }
        public decimal? amount { get; set; }
        public string Remark { get; set; }
    }
}
