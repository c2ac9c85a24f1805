// Stand-in for the master till's /api controller (part of the main POS program, not in this repository): the posticket/*
// routes that 007's and 005's LocalServerApiService call, each handed to the project's own services: 009's
// TransactionStorageService (and 007's TransactionStorageProcessorService, which uploads what is stored), 007's LocalOrderService
// and 011's UserRepository.
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using EmbedIO;
using EmbedIO.Routing;
using EmbedIO.WebApi;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Ticketstorage.Interfaces;
using Newtonsoft.Json.Linq;

namespace Till;

public class PosTicketController(IGlobalState globalState, ITransactionStorageService transactions, ILocalOrderService orders, IUserRepository users, ITransactionProcessService exports, IDatabaseService database) : WebApiController
{
    [Route(HttpVerbs.Post, "/posticket/store")]
    public async Task<bool> Store()
    {
        var json = await HttpContext.GetRequestBodyAsStringAsync();
        var posTicket = json.Deserialize<PosTicket>();
        await transactions.Store(globalState.CompanyId, posTicket.DeviceId, json);
        if (orders.ShouldCreateOrder(posTicket))
            orders.Create(posTicket);
        await exports.Process(); // the till's background job: stored transactions go on to the back office, and can then be refunded
        return true;
    }

    [Route(HttpVerbs.Get, "/posticket/GetCustomerTransactions")]
    public Task<IEnumerable<Lantetec.Ticketstorage.TransactionStorageItem>> GetCustomerTransactions(string customerReference) =>
        transactions.GetCustomerTransactions(globalState.CompanyId, customerReference);

    [Route(HttpVerbs.Get, "/posticket/GetTransactionForRefund")]
    public Task<IEnumerable<PosTicket>> GetTransactionForRefund(string identifier) => transactions.GetTransactionsForRefund(globalState.CompanyId, identifier);

    [Route(HttpVerbs.Get, "/posticket/ReservePosTickerForRefund")]
    public Task<QuabeZo.Shared.Models.TransactionReservationResult> ReservePosTickerForRefund(int deviceId, Guid transactionGuid) =>
        transactions.ReservePosTickerForRefund(globalState.CompanyId, deviceId, transactionGuid);

    [Route(HttpVerbs.Get, "/posticket/ReleasePosTicketRefundLock")]
    public Task<bool> ReleasePosTicketRefundLock(int deviceId, Guid transactionGuid) => transactions.ReleasePosTicketRefundLock(globalState.CompanyId, deviceId, transactionGuid);

    [Route(HttpVerbs.Get, "/posticket/ReleasePosTicketRestoreLock")]
    public Task<bool> ReleasePosTicketRestoreLock(int deviceId, Guid transactionGuid) => transactions.ReleasePosTicketRestoreLock(globalState.CompanyId, deviceId, transactionGuid);

    [Route(HttpVerbs.Get, "/posticket/GetOnHoldSales")]
    public List<string> GetOnHoldSales(int locationId) => orders.GetOnHoldSales();

    [Route(HttpVerbs.Get, "/posticket/ReserveOrderForRestore")]
    public QuabeZo.Shared.Models.Orders.OrderReservationResult ReserveOrderForRestore(int deviceId, Guid transactionGuid) => orders.ReserveOrderForRestore(transactionGuid, deviceId);

    // The order's number is its id at this till (the stand-in's rule; an order not stored yet gets the id that the order table gives next).
    [Route(HttpVerbs.Get, "/posticket/GetOrderNumber")]
    public long GetOrderNumber(Guid guid) => orders.GetByGuid(guid)?.OrderId
        ?? database.Connection.ExecuteScalar<long>("select ifnull((select seq from sqlite_sequence where name = 'Order'), 0) + 1");

    [Route(HttpVerbs.Get, "/posticket/GetPosTicketOrders")]
    public List<QuabeZo.Shared.Models.Orders.KitchenOrderDto> GetPosTicketOrders(int kitchenScreenId) =>
        orders.GetNotFinishedByKitchenScreen(kitchenScreenId).Select(orders.MapOrderToKitchenOrderDto).ToList();

    [Route(HttpVerbs.Get, "/posticket/SignIn")]
    public Lantetec.Domain.Data.User SignIn(string pinCode) => users.Login(pinCode);

    [Route(HttpVerbs.Post, "/posticket/UpdateOrderKitchenState")]
    public async Task<bool> UpdateOrderKitchenState()
    {
        var body = JObject.Parse(await HttpContext.GetRequestBodyAsStringAsync());
        orders.UpdateKitchenState(body["lineGuuid"].ToObject<Guid>(), body["lastState"].ToObject<PosTicketOrderKitchenState>());
        return true;
    }
}
