/*
 * Group row keyed by VmrGroupId that owns a list of dated VmrRate entries, which is not persisted.
 */
using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class VmrGroup
    {
        [PrimaryKey]
        public int VmrGroupId { get; set; }

        public string Description { get; set; }

        [Ignore]
        public virtual List<VmrRate> VmrRates { get; set; }
    }
}
