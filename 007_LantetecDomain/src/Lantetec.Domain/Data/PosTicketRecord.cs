/*
 * SQLite row storing one pos ticket as a serialized string, with upload, processing, fiscalization
 * and refund flags; Guid, TicketNumber and ParentGuid are indexed for lookups.
 */
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using SQLite;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lantetec.Domain.Data
{
    public class PosTicketRecord
    {
        /// <summary>
        /// Assigned by the database on insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int PosTicketRecordId { get; set; }
        [Indexed]
        public Guid Guid { get; set; }
        public string SerializedPosTicket { get; set; }
        public bool IsUploaded { get; set; }

        public bool IsProcessed { get; set; }
        public string Reference { get; set; }
        public bool IsFiscalized { get; set; }
        public DateTime Created { get; set; }
        public int UserId { get; set; }
        public TicketTypeEnum TicketTypeEnum { get; set; }
        public int ShiftId  { get; set; }
        [Indexed]
        public int TicketNumber { get; set; }

        [Indexed]
        public Guid ParentGuid { get; set; }
        public bool IsRefunded { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// Marked NotMapped for data-annotation based mappers and Ignore for SQLite, so it is never
        /// stored and holds only what code sets in memory.
        /// </summary>
        [NotMapped]
        [Ignore]
        public Guid ChildGuid { get; set; }
    }
}
