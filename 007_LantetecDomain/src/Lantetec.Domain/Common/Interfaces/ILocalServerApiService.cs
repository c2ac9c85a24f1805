/*
 * Async calls to a local server: store a POS ticket, list tickets by customer or refund
 * identifier, list sales by location, and get an order number by Guid. Refund and restore each
 * have a reserve call and a matching release call, both keyed by device id and transaction Guid.
 */
using Alvono.Base.PosTicket.Base;
using System;
using System.Threading.Tasks;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Orders;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Interfaces
{
    public interface ILocalServerApiService
    {
        Task<IExportResult> Store(PosTicket posTicket);
        Task<IGetPosTicketsResult> GetPosTicketsOfCustomer(string customerReference);
        Task<IGetPosTicketsResult> GetPosTicketsForRefund(string transactionIdentifier);
        Task<IGetSalesResult> GetSalesOfLocation(int locationId);
        Task<bool> ReleasePosTicketRefundLock(int deviceId, Guid transactionGuid);
        Task<bool> ReleasePosTicketRestoreLock(int deviceId, Guid transactionGuid);
        Task<TransactionReservationResult> ReservePosTicketForRefund(int deviceId, Guid transactionGuid);
        Task<OrderReservationResult> ReserveOrderForRestore(int deviceId, Guid transactionGuid);
        Task<int> GetOrderNumber(Guid guid);
    }
}
