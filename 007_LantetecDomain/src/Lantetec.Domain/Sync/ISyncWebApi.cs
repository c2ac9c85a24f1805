/*
 * Async client contract for the sync back end: device and self-checkout registration, plain and
 * paged imports, ticket export, sale and customer queries, order reservation and release, a
 * connection check, certificate and password retrieval, mobile database upload, cashcount, and
 * second screen image fetch.
 */
#region

using System;
using System.Threading.Tasks;
using Alvono.Base.PosTicket;
using QuabeZo.Shared.Models.Orders;

#endregion

namespace Lantetec.Domain.Sync;

public interface ISyncWebApi
{
    Task<IRegisterDeviceResult> RegisterDevice(IRegisterDeviceRequest registerDeviceRequest);

    Task<IRegisterDeviceResult> RegisterSelfCheckout(IRegisterDeviceRequest registerDeviceRequest);

    Task<IImportResult> Import(IImportRequest importRequest);

    Task<IImportResultPaged> ImportPaged(IImportRequest importRequest);

    Task<IExportResult> Export(IExportRequest exportRequest);

    Task<IGetPosTicketsResult> GetPosTicketsOfCustomer(string customerReference);

    Task<IGetSalesResult> GetSalesOfLocation(int locationId);

    Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId);

    Task<IGetSalesResult> GetSalesForRefund(string transcationIdentifier);

    Task<bool> ReleasePosTicket(string transactionIdentifier, Guid transactionGuid);

    /// <summary>
    /// Same shape as IParkingProvider.Reserve, which also returns OrderReservationResult for a
    /// Guid.
    /// </summary>
    Task<OrderReservationResult> ReserveOrder(Guid transactionGuid);

    Task<bool> ReleasePosTicketRestoreLock(string transactionIdentifier, Guid transactionGuid);

    Task<bool> CheckConnection();

    Task<ICustomerSearchResult> SearchForCustomers(string searchTerm);

    Task<string> GetIdentityCertificate();

    Task<string> GetAuthorizationCertificate();

    Task<string> GetAuthorizationPassword();

    /// <summary>
    /// There are two upload overloads: raw bytes with an optional timeout in seconds, or a string
    /// backup.
    /// </summary>
    Task SaveMobileDatbase(byte[] array, int? timeoutInSeconds = null);

    Task SaveMobileDatbase(string backup);

    Task<PosTicketBalanceReport> GetCashcount(Alvono.Base.Common.Enums.CashcountType cashcountType, int userId);
    Task<byte[]> GetSecondScreenImage(string storeId);
}
