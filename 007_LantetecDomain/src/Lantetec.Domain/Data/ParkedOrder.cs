/*
 * SQLite row summarising a parked order, keyed by its Guid, with creation time, remark, total
 * amount, first item name and optional room and table ids and names.
 */
using SQLite;
using System;

namespace Lantetec.Domain.Data
{
    public class ParkedOrder
    {
        [PrimaryKey]
        public Guid Guid { get; set; }
        public DateTime Created { get; set; }
        public string Remark { get; set; }
        public decimal Amount { get; set; }
        public string FirstItemName { get; set; }
        public int? RoomId { get; set; }
        public int? TableId { get; set; }
        public string RoomName { get; set; }
        public string TableName { get; set; }
    }

}
