/*
 * Paging filter for a company's POS tickets, starting at key 1 with batches of 100 unless set
 * otherwise.
 */
using Alvono.Base.PosTicket.Enums;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class PosTicketFilter
    {
        public int CompanyId { get; set; }
        public long StartKey { get; set; } = 1;
        public int BatchSize { get; set; } = 100;
        public List<TicketObjectTypes> SupportedTypes { get; set; }
    }
}
