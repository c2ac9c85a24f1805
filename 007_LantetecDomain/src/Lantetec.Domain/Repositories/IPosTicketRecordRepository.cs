/*
 * Generic PosTicketRecord repository with queries by id, guid, date and ticket number, plus counts
 * and an insert that takes a PosTicket and a parent guid.
 */
using System;
using System.Collections.Generic;

using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IPosTicketRecordRepository : IRepository<PosTicketRecord>
    {
        IReadOnlyList<PosTicketRecord> GetAllFromId(int id);

        /// <summary>
        /// The predicate is a plain Func delegate, not an expression tree.
        /// </summary>
        PosTicketRecord GetLast(Func<PosTicketRecord, bool> predicate);

        PosTicketRecord GetLastSale();

        IList<PosTicketRecord> GetAllForRefund(int ticketNumber);

        PosTicketRecord GetByGuid(Guid guid);

        IEnumerable<PosTicketRecord> GetByDate(DateTime date);

        int GetReprintCount(Guid guid);

        int GetHighestId();

        PosTicketRecord AddPosTicket(PosTicket posTicket, Guid parentGuid);
    }
}
