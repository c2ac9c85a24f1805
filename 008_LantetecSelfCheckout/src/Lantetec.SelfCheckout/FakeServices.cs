// The kiosk's own no-op services, registered by 008's DependencyBuilder under these names: a self-checkout sells no
// timeslot tickets, online or reseller orders, ticket barcodes, takes no export-hub pushes and tracks no GPS position.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services;
using Lantetec.Domain.Ticketing;

namespace Lantetec.SelfCheckout
{
    /// <summary>
    /// Every reservation call succeeds at once and nothing is held; time slot and barcode range
    /// lookups return new empty lists, never null.
    /// </summary>
    public class FakeCapacityService : ICapacityService
    {
        public Task<IList<SaleTimeslot>> GetTimeslots(DateTime from, DateTime to, long itemNumber) => Task.FromResult<IList<SaleTimeslot>>(new List<SaleTimeslot>());
        /// <summary>
        /// Any sale gets a success answer, built with 0 as Success's argument.
        /// </summary>
        public Task<CapacityReservationResponse> Reserve(Sale sale) => Task.FromResult(CapacityReservationResponse.Success(0));
        public Task<bool> Confirm(Sale sale) => Task.FromResult(true);
        public Task<bool> Cancel(Sale sale) => Task.FromResult(true);
        public Task<bool> Refund(int reservationId) => Task.FromResult(true);
        public Task<IReadOnlyList<TicketBarcodeRange>> GetBarcodeRanges(IReadOnlyList<int> attractionCodes) => Task.FromResult<IReadOnlyList<TicketBarcodeRange>>(new List<TicketBarcodeRange>());
    }

    public class FakeOfflineOrderService : IOfflineOrderService
    {
        public Task<IList<ResellerInfo>> GetResellers(string searchText) => Task.FromResult<IList<ResellerInfo>>(new List<ResellerInfo>());
        public Task<IReadOnlyList<Item>> GetResellerItems(ResellerInfo reseller) => Task.FromResult<IReadOnlyList<Item>>(new List<Item>());
        public void HandlePayment(Sale sale) { }
        /// <summary>
        /// Returns null, not an empty string, for every number, so no order reference is produced.
        /// </summary>
        public string GenerateOrderReference(int number) => null;
    }

    /// <summary>
    /// Searches find nothing, Rebook and Update report failure, and Reload hands back the same
    /// order object it was given.
    /// </summary>
    public class FakeOnlineOrderService : IOnlineOrderService
    {
        public Task<IReadOnlyList<OnlineOrder>> Search(string term) => Task.FromResult<IReadOnlyList<OnlineOrder>>(new List<OnlineOrder>());
        public Task<OnlineOrder> GetByBarcode(string barcode) => Task.FromResult<OnlineOrder>(null);
        public Task<bool> Rebook(OnlineOrder order, OnlineOrderRebooking rebookInfo) => Task.FromResult(false);
        public Task<bool> Update(OnlineOrder order) => Task.FromResult(false);
        public Task<OnlineOrder> Reload(OnlineOrder order) => Task.FromResult(order);
    }

    public class FakeTicketBarcodeRangeService : ITicketBarcodeRangeService
    {
        /// <summary>
        /// Reports success for every sale without assigning any barcode to it.
        /// </summary>
        public bool AssignGeneratedBarcodes(Sale sale) => true;
        public Task Import() => Task.CompletedTask;
    }

    /// <summary>
    /// Connect and Disconnect finish at once without opening anything, so no export pushes arrive.
    /// </summary>
    public class FakeFenritixHub : IFenritixExportHubService
    {
        public Task Connect() => Task.CompletedTask;
        public Task Disconnect() => Task.CompletedTask;
    }

    /// <summary>
    /// DoWork and DoFinish complete at once and do no work. The base class still takes the log and
    /// main-thread services through this constructor.
    /// </summary>
    public class FakeGpsServiceTask : BaseBackgroundTask<LocationChangedEventArgs>
    {
        public FakeGpsServiceTask(ILogService logService, IMainThreadService mainThreadService) : base(logService, mainThreadService) { }
        public override Task DoWork() => Task.CompletedTask;
        public override Task DoFinish() => Task.CompletedTask;
    }
}
