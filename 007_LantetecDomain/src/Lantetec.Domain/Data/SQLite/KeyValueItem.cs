/*
 * Key-value row keyed by a string, with one nullable column per value type, so a single table can
 * hold ints, longs, text, decimals or timestamps.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Data.Sqlite
{
    public class KeyValueItem
    {
        [PrimaryKey]
        public string Key { get; set; }

        public int? IntValue { get; set; }

        public long? LongValue { get; set; }

        public string StringValue { get; set; }

        public decimal? DecimalValue { get; set; }

        public DateTime? DateTimeValue { get; set; }
    }
}
