/*
 * Reads stored POS ticket records: the latest sale, the sales for a refund by ticket number, and
 * records by guid, by date or above an id, plus reprint counts. A sale is any record matching
 * IsSale. Its three PosTicketType aliases all equal TicketTypeEnum.Sale, so in effect it tests
 * that one value. AddPosTicket is a virtual hook that stores nothing at this level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class OldPosticketRecordRepository : SqliteRepository<PosTicketRecord>, IOldPosticketRecordRepository
    {
        public OldPosticketRecordRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// Sorting by Created and taking the last gives the sale with the latest creation time, or
        /// null when there are no sales.
        /// </summary>
        public PosTicketRecord GetLastSale()
        {
            return _connection.Table<PosTicketRecord>()
                .Where(IsSale)
                .OrderBy(t => t.Created)
                .LastOrDefault();
        }

        /// <summary>
        /// Because the predicate is a compiled Func rather than an expression, it runs in memory
        /// over the rows read from the table. The results come back in ascending id order.
        /// </summary>
        protected IReadOnlyList<PosTicketRecord> GetFilteredPosTickets(Func<PosTicketRecord, bool> predicate)
        {
            return _connection.Table<PosTicketRecord>()
                .Where(predicate)
                .OrderBy(t => t.PosTicketRecordId)
                .ToList();
        }

        /// <summary>
        /// Every sale with that ticket number is returned, oldest id first. An empty list means
        /// there is nothing to refund.
        /// </summary>
        public IList<PosTicketRecord> GetAllForRefund(int ticketNumber)
        {
            return _connection.Table<PosTicketRecord>()
                .Where(IsSale)
                .Where(c => c.TicketNumber == ticketNumber)
                .OrderBy(t => t.PosTicketRecordId)
                .ToList();
        }

        public PosTicketRecord GetByGuid(Guid guid)
        {
            // Descending id order means the highest-id record wins when several share a guid.
            return _connection.Table<PosTicketRecord>()
                .OrderByDescending(c => c.PosTicketRecordId)
                .FirstOrDefault(c => c.Guid == guid);
        }

        public int GetReprintCount(Guid guid)
        {
            // Only reprint records whose ParentGuid is the given guid are counted, giving 0 when
            // there are none.
            return _connection.Table<PosTicketRecord>()
                .Where(x => x.TicketTypeEnum == PosTicketType.Reprint && x.ParentGuid == guid).Count();
        }

        public IReadOnlyList<PosTicketRecord> GetAllFromId(int id)
        {
            // The comparison is strict: GetAllFromId(10) returns id 11 onward, and
            // GetAllFromId(GetHighestId()) returns an empty list.
            return GetFilteredPosTickets(t => t.PosTicketRecordId > id);
        }

        public PosTicketRecord GetLast(Func<PosTicketRecord, bool> predicate)
        {
            // Among the records matching the predicate, which is evaluated in memory, the one with
            // the highest id is returned, or null.
            return _connection.Table<PosTicketRecord>().Where(predicate).OrderByDescending(p => p.PosTicketRecordId).FirstOrDefault();
        }

        /// <summary>
        /// Get the highest PosTicketRecord id, or 0 when there are no records.
        /// </summary>
        public int GetHighestId()
        {
            // This check has to come first, because Max over no rows throws instead of returning
            // 0.
            if (!_connection.Table<PosTicketRecord>().Any())
                return 0;

            return _connection.Table<PosTicketRecord>().Max(p => p.PosTicketRecordId);
        }

        public IEnumerable<PosTicketRecord> GetByDate(DateTime date)
        {
            var start = date.Date;
            // The window runs from the day's 00:00:00 to its 23:59:59, both inclusive. A record
            // created later than 23:59:59 on that day, even by a fraction of a second, falls
            // outside it.
            var end = date.Date.AddDays(1).AddSeconds(-1);

            return Query(t => t.Created >= start && t.Created <= end);
        }

        /// <summary>
        /// If the attached device of this repository sent the ticket, this returns the PosTicketRecord (to update PosTicketState).
        /// </summary>
        public virtual PosTicketRecord AddPosTicket(PosTicket posTicket, Guid parentGuid)
        {
            // Stores nothing and returns null, so callers of this base class must handle a null
            // record.
            return null;
        }

        /// <summary>
        /// IsSale is an expression so that it can go to the table query's Where. Since all three
        /// aliases equal TicketTypeEnum.Sale, the three tests match exactly the same records.
        /// </summary>
        protected Expression<Func<PosTicketRecord, bool>> IsSale =>
            record => record.TicketTypeEnum == PosTicketType.Ordering ||
                      record.TicketTypeEnum == PosTicketType.CardPayment ||
                      record.TicketTypeEnum == PosTicketType.Cashtransaction;
    }

    /// <summary>
    /// The ticket types of PosTicketRecord.TicketTypeEnum under the names that the record queries use:
    /// a reprint is stored as a ticket copy; an order, a card sale and a cash sale are all stored as a sale.
    /// </summary>
    public static class PosTicketType
    {
        public const TicketTypeEnum Reprint = TicketTypeEnum.TicketCopyPrinted;
        /// <summary>
        /// Ordering, CardPayment and Cashtransaction share one value, so filtering on any of them
        /// matches every sale, not only that kind.
        /// </summary>
        public const TicketTypeEnum Ordering = TicketTypeEnum.Sale;
        public const TicketTypeEnum CardPayment = TicketTypeEnum.Sale;
        public const TicketTypeEnum Cashtransaction = TicketTypeEnum.Sale;
    }
}
