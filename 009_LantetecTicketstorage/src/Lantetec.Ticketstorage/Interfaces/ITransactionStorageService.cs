/*
 * Service contract for storing point-of-sale tickets received as JSON per company and device, for
 * reserving and releasing per-device refund and restore locks on stored transactions, and for
 * lookups by Guid, customer, location and date.
 */
using Alvono.Base.Models;
using Alvono.Base.PosTicket.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuabeZo.Shared.Models;

namespace Lantetec.Ticketstorage.Interfaces
{
    public interface ITransactionStorageService
    {
        /// <summary>
        /// externalIdentifier and useRefundLogic are optional, defaulting to null and true.
        /// </summary>
        Task Store(int companyId, int deviceId, string posTicketJson, string externalIdentifier = null, bool useRefundLogic = true);
        Task<IEnumerable<PosTicket>> GetTransactionsForRefund(int companyId, string transactionIdentifier);
        Task<TransactionReservationResult> ReservePosTickerForRefund(int companyId, int deviceId, Guid transactionGuid);
        Task<bool> ReleasePosTicketRefundLock(int companyId, int deviceId, Guid transactionGuid);
        Task<TransactionReservationResult> ReservePosTicketForRestore(int companyId, int deviceId, Guid transactionsGuid);
        Task<TransactionReservationResult> ReservePosTicketsForRestore(IEnumerable<PosTicketReservation> reservations, int companyId, int deviceId);
        Task<bool> ReleasePosTicketRestoreLock(int companyId, int deviceId, Guid transactionGuid);
        /// <summary>
        /// Takes companyId before locationId, unlike the storage interface's method of the same
        /// name.
        /// </summary>
        Task<IEnumerable<TransactionStorageItem>> GetOnHoldTransactions(int companyId, int locationId);
        Task<IEnumerable<TransactionStorageItem>> GetCustomerTransactions(int companyId, string customerReference);
        Task<TransactionStorageItem> GetTransactionByGuid(int companyId, Guid guid);
        Task<IEnumerable<TransactionStorageItem>> GetTransactions(int companyId, DateTime date);
        /// <summary>
        /// Puts guid before companyId, unlike most methods here.
        /// </summary>
        Task<bool> Exists(Guid guid, int companyId);
    }
}
