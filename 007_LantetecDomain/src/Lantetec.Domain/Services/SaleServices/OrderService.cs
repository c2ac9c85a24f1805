/*
 * Starts an order on a sale in one of two ways. An online order is found by search or barcode and
 * confirmed in modal pages. An offline order is built from a reseller the user picks, that
 * reseller's items and a typed reference. Both entry points first stop if the base class reports a
 * sale in progress or the sale already carries order info. ProcessOrderBarcode checks
 * connectivity, searches online orders by barcode and sends one match or the whole list into
 * OnlineOrder, then maps the chosen order onto the sale. An online order that cannot be confirmed
 * is not returned; it is converted to a temporary sale and stored as a ticket that wraps a print
 * copy of it.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.ViewModels;
namespace Lantetec.Domain.Services.SaleServices
{
    public class OrderService : BaseSaleService
    {
        private readonly IModalPageService _modalPageService;
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly ILogService _logService;
        private readonly ILocalizer _localizer;
        private readonly IBusyService _busyService;
        private readonly IOfflineOrderService _offlineOrderService;
        private readonly IOnlineOrderService _onlineOrderService;
        private readonly IConnectionService _connectionService;
        private readonly OnlineOrderConverter _onlineOrderConverter;

        public OrderService(
            IModalPageService modalPageService,
            IDialogService dialogService,
            IGlobalState globalState,
            IPosTicketStorage posTicketStorage,
            ILogService logService,
            ILocalizer localizer,
            IBusyService busyService,
            IOfflineOrderService offlineOrderService,
            Alvono.Forms.Interfaces.IRepository<Data.CardSchema> cardSchemaRepository,
            ISecondDeviceService secondDeviceService,
            Alvono.Forms.Interfaces.IRepository<Data.PromotionSetting> promotionSettingRepository,
            IPromotionRepository promotionRepository,
            IOnlineOrderService onlineOrderService,
            IConnectionService connectionService,
            OnlineOrderConverter onlineOrderConverter)
            : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingRepository, promotionRepository, cardSchemaRepository)
        {
            _modalPageService = modalPageService;
            _dialogService = dialogService;
            _globalState = globalState;
            _posTicketStorage = posTicketStorage;
            _logService = logService;
            _localizer = localizer;
            _busyService = busyService;
            _offlineOrderService = offlineOrderService;
            _onlineOrderService = onlineOrderService;
            _connectionService = connectionService;
            _onlineOrderConverter = onlineOrderConverter;
        }

        /// <summary>
        /// The type of parameters picks the path. An OnlineOrder opens its detail page, which the
        /// user must accept. A tuple of barcode and known orders prefills the search dialog.
        /// Anything else, including null, opens an empty search. The result is the order only when
        /// it can be confirmed; every cancel, reprint or exception gives null.
        /// </summary>
        public async Task<OnlineOrder> OnlineOrder(Sale sale, object parameters)
        {
            try
            {
                if (!await ValidateSaleNotInProgress(sale))
                    return null;

                if (!await ValidateOrderNotStarted(sale))
                    return null;

                OnlineOrder onlineOrder = parameters as OnlineOrder;
                if (onlineOrder == null)
                {
                    List<OnlineOrder> knownOrders = null;
                    string barcode = null;
                    // This tuple shape is what ProcessOrderBarcode sends when a barcode matches
                    // several orders.
                    if (parameters is Tuple<string, List<OnlineOrder>> tuple)
                    {
                        barcode = tuple.Item1;
                        knownOrders = tuple.Item2;
                    }
                    SelectOnlineOrderViewModel selectOrder = await _modalPageService.ShowSearchOnlineOrder(knownOrders, barcode);
                    if (!selectOrder.DialogResultSuccess || selectOrder.SelectedOnlineOrder == null)
                        return null;
                    onlineOrder = selectOrder.SelectedOnlineOrder;
                }
                else
                {
                    OnlineOrderDetailViewModel orderDetailModel = await _modalPageService.ShowOnlineOrderDetail(onlineOrder);
                    if (!orderDetailModel.DialogResultSuccess)
                        return null;
                }

                // Only confirmable orders go back to the caller for mapping; any other order is
                // sent to the reprint path and null is returned.
                if (onlineOrder.CanConfirm)
                    return onlineOrder;

                await ReprintOnlineOrder(onlineOrder);
            }
            catch (Exception ex)
            {
                // Any failure in the flow is shown to the user as the raw exception text instead
                // of being thrown to the caller.
                await _dialogService.Message(ex.ToString(), "", "");
            }
            return null;
        }

        /// <summary>
        /// Maps the order onto a new Sale and converts that sale to a ticket. The converted ticket
        /// is wrapped in a print copy inside an outer ticket of type 81, which is stamped with the
        /// current shift, user, company, location and device. Errors are logged and reported with a
        /// translated message and are not rethrown.
        /// </summary>
        private async Task ReprintOnlineOrder(OnlineOrder order)
        {
            try
            {
                var  sale = new Sale();
                await _onlineOrderConverter.MapToSale(order, sale);
                PosTicket pt = new PosTicket((TicketTypeEnum)81, 0, _globalState.ShiftId, _globalState.LoggedUser.Id, _globalState.LoggedUser.Name, _globalState.CompanyId, _globalState.LocationId, _globalState.DeviceId, _globalState.Location.Number, _globalState.LoggedUser.Number);

                Alvono.Base.PosTicket.Base.PosTicket t = SaleConverter.ConvertSaleToPosTicket(sale, _globalState.CompanyId);
                // The tax info objects from the order info are appended to the converted ticket;
                // if the order info or its tax list is null, nothing is added.
                sale.PosTicketOrderInfo?.TaxInfo?.ForEach(t.Objects.Add);
                PosTicketPrintCopy posTicketPrintCopy = new PosTicketPrintCopy(t);
                pt.Objects.Add(posTicketPrintCopy);
                // A false result from storage means the ticket was not kept, so the user is told
                // the operation failed.
                if(!await _posTicketStorage.StorePosTicket(pt))
                    await _dialogService.MessageTranslated("OperationFailed", "Message", "OK");
                sale = null;
            }
            catch (Exception ex)
            {
                _logService.Exception<OrderService>(ex, false, "ReprintOnlineOrder");
                await _dialogService.Message(_localizer.Translate("OnlineOrderReprintFailed"), "", "");
            }
        }

        /// <summary>
        /// Returns null on every cancel, and also after showing a message on each failed check. A
        /// result is built only when a reseller was picked and is offline, it has at least one
        /// item, and a non-blank reference was entered.
        /// </summary>
        public async Task<OfflineOrderResult> OfflineOrder(Sale sale)
        {
            if (!await ValidateSaleNotInProgress(sale))
                return null;

            if (!await ValidateOrderNotStarted(sale))
                return null;

            // The dialog queries resellers through SearchResellers as the user types, listing each
            // by Name with CompanyCode as the second field.
            SearchDialogViewModel selectReseller = await _modalPageService.ShowSearchDialogPage<ResellerInfo>(SearchResellers(), (ResellerInfo r) => r.Name, (ResellerInfo r) => r.CompanyCode, _localizer.Translate("SelectReseller"), true);
            if (selectReseller == null || !selectReseller.DialogResultSuccess)
                return null;
            ResellerInfo reseller = selectReseller.Result as ResellerInfo;
            if (!reseller.IsOffline)
            {
                await _dialogService.MessageTranslated("ResellerNotOffline", "Message", "OK");
                return null;
            }

            // The items are loaded under the busy indicator on the main thread. Null means the
            // load failed and an empty list means the reseller has no items; each case gets its
            // own message.
            IReadOnlyList<Item> items = await _busyService.BusyCallOnMainThread(() => _offlineOrderService.GetResellerItems(reseller));
            if (items == null)
            {
                await _dialogService.MessageTranslated("ResellerItemsNotRetrieved", "Message", "OK");
                return null;
            }
            if (!items.Any())
            {
                await _dialogService.MessageTranslated("ResellerItemsNone", "Message", "OK");
                return null;
            }

            var orderIdResult = await _dialogService.GetStringInput(_localizer.Translate("EnterOrderReference"), "", _localizer.Translate("OrderReference"), "", "OK", "Cancel");
            if (!orderIdResult.Success)
                return null;
            string orderId = orderIdResult.Value;
            // A reference of only spaces counts as empty, so "  " is rejected just like "".
            if (string.IsNullOrWhiteSpace(orderId))
            {
                await _dialogService.MessageTranslated("OrderReferenceEmpty", "Message", "OK");
                return null;
            }
            return new OfflineOrderResult
            {
                Items = items,
                Reseller = reseller,
                OrderReference = orderId
            };
        }

        /// <summary>
        /// Returns false when the device is offline or the search finds nothing, so the caller can
        /// treat the barcode some other way. Returns true once a match was handled, even if the
        /// user then cancelled and nothing was mapped. For example, one match opens the detail
        /// page, while three matches open the search dialog prefilled with the barcode and those
        /// three orders.
        /// </summary>
        public async Task<bool> ProcessOrderBarcode(string barcode, Sale viewModel)
        {
            if (!await _connectionService.CheckIsOnline())
            {
                _logService.Information(this, "Cannot check order barcode because offline");
                return false;
            }

            IReadOnlyList<OnlineOrder> orders = await _onlineOrderService.Search(barcode);
            if (orders == null)
                return false;
            if (!orders.Any())
                return false;
            if (orders.Count == 1)
            {
                // Passing the order itself takes the detail-page branch of OnlineOrder.
                OnlineOrder singleOrder = await OnlineOrder(viewModel, orders.First());
                if (singleOrder != null)
                    await _onlineOrderConverter.MapToSale(singleOrder, viewModel);
                return true;
            }

            OnlineOrder selectedOrder = await OnlineOrder(viewModel, Tuple.Create<string, List<OnlineOrder>>(barcode, orders.ToList()));
            if (selectedOrder != null)
                await _onlineOrderConverter.MapToSale(selectedOrder, viewModel);
            return true;
        }

        /// <summary>
        /// Non-null order info means an order is already attached to this sale, so a second one is
        /// refused.
        /// </summary>
        private async Task<bool> ValidateOrderNotStarted(Sale sale)
        {
            if (sale.PosTicketOrderInfo != null)
            {
                await _dialogService.MessageTranslated("OrderInProgress", "Message", "OK");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a delegate so the search dialog can call the offline service again for each new
        /// search text.
        /// </summary>
        private Func<string, Task<IList<ResellerInfo>>> SearchResellers()
        {
            return searchText => _offlineOrderService.GetResellers(searchText);
        }
    }
}
