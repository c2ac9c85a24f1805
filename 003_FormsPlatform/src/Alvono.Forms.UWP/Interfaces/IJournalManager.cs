using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.ApiComunication;
using Alvono.Base.PosTicket.Base;
using QuabeZo.Shared.Models;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>The journal app of the POS: its authorization, and reprints, refunds and transactions of its tickets.</summary>
    public interface IJournalManager
    {
        Task<PosAuthInfo> GetAuthInfoAsync();
        Task<bool> ReprintTransactionAsync(PosTicket posticket);
        Task<bool> RefundTransactionAsync(PosTicket posticket);
        Task<IEnumerable<MobileTransactionJournalDto>> GetCurrentPosTransactionAsync2(DateTime dateTime);
    }
}
