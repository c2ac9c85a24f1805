/*
 * Dated VAT percentage for a group, auto-keyed and indexed on group and start date;
 * Item.GetVatRate treats the latest one started by today as in effect.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class VatRate
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int VatGroupId { get; set; }

        public decimal Percentage { get; set; }

        [Indexed]
        public DateTime StartDate { get; set; }

        [Ignore]
        public virtual VatGroup VatGroup { get; set; }
    }
}
