/*
 * VAT group row keyed by VatGroupId; its rate and item lists are ignored by the mapper, and
 * Item.GetVatRate picks the current percentage from VatRates.
 */
using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class VatGroup
    {
        [PrimaryKey]
        public int VatGroupId { get; set; }

        public string Description { get; set; }

        public int CompanyId { get; set; }

        public string Number { get; set; }

        [Ignore]
        public virtual List<VatRate> VatRates { get; set; }

        [Ignore]
        public virtual List<Partial.Item> Items { get; set; }
    }
}
