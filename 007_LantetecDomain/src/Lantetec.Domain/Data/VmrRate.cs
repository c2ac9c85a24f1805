/*
 * Dated amount belonging to a VmrGroup through VmrGroupId; unlike VatRate, its key is assigned
 * rather than auto-incremented, and StartDate is not indexed.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class VmrRate
    {
        [PrimaryKey]
        public int VmrRateId { get; set; }

        public int VmrGroupId { get; set; }

        public DateTime StartDate { get; set; }

        public decimal Amount { get; set; }

        [Ignore]
        public VmrGroup VmrGroup { get; set; }
    }
}
