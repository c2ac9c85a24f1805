/*
 * Stores one pos transaction as a SQLite row, with its ticket kept as JSON text, export and refund
 * flags, and nullable time and device pairs for refund and restore reservations. The ticket and
 * the parent's Guid are computed on read rather than stored. The parent link is persisted only as
 * ParentTransactionId.
 */
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Lantetec.Domain.Data
{
    public class PosTransactionStorageItem
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }
        public DateTime TransactionDate { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public TicketTypeEnum TicketType { get; set; }
        public int DeviceShiftId { get; set; }
        public int TicketNumber { get; set; }
        [Indexed]
        public Guid Guid { get; set; }
        public bool IsExported { get; set; }
        public string ExternalIdentifier { get; set; }
        public string TicketData { get; set; }
        public bool IsFinished { get; set; }
        public string CustomerReference { get; set; }
        public int CompanyId { get; set; }
        public int UserId { get; set; }
        public int LocationId { get; set; }
        public int DeviceId { get; set; }
        public long? ParentTransactionId { get; set; }

        [Ignore]
        public virtual PosTransactionStorageItem ParentTransaction { get; set; }

        public bool IsRefunded { get; set; }
        public string TransactionIdentifier { get; set; }

        public DateTime? ReservedForRefund { get; set; }
        public int? RefundReservedForDevice { get; set; }

        public DateTime? ReservedForRestore { get; set; }
        public int? RestoreReservedForDevice { get; set; }

        /// <summary>
        /// Deserializes TicketData on every read and returns a new object each time, so edits to
        /// the returned ticket are not written back; null, empty or whitespace TicketData gives
        /// null.
        /// </summary>
        [Ignore]
        public Alvono.Base.PosTicket.Base.PosTicket PosTicket
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.TicketData))
                    return null;

                return JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(this.TicketData, new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
            }
        }

        /// <summary>
        /// Comes from the ParentTransaction object, not from ParentTransactionId, so it is null
        /// whenever that ignored navigation has not been assigned, even if the id is set.
        /// </summary>
        [Ignore]
        public Guid? ParentTransactionGuid
        {
            get
            {
                if (this.ParentTransaction == null)
                    return null;

                return this.ParentTransaction.Guid;
            }
        }
    }
}
