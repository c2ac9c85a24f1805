/*
 * SQLite row for a company's reseller with its type; the reseller and ticket barcode range lists
 * are not columns and stay null unless assigned.
 */
using SQLite;
using System.Collections.Generic;
using Lantetec.Domain.Data.Partial;

namespace Lantetec.Domain.Data
{
    public class Reseller
    {
        [PrimaryKey]
        public int ResellerId { get; set; }
        public int ResellerNumber { get; set; }
        public int CompanyId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ResellerTypes ResellerType { get; set; }

        [Ignore]
        public virtual List<ResellerBarcodeRange> ResellerBarcodeRanges { get; set; }

        [Ignore]
        public virtual List<TicketBarcodeRange> TicketBarcodeRanges { get; set; }
    }
}
