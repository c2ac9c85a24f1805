/*
 * Starts a refund of an earlier sale. It checks the current sale, gets a transaction descriptor or
 * takes an order refund reference, loads the matching sales through the sync web API, and lets the
 * user pick one when several match. RefundInternal then trims the lines and has the user confirm
 * them. A server reservation on the original sale's Guid gates the last step: only when it
 * succeeds is the refund sale built with the sale engine's StartRefund and returned in a
 * RefundResult. Rejections show a translated message and return a failed RefundResult, except that
 * the reference overload returns null when loading fails or nothing is found.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.Base.Extensions;
using Alvono.Forms.Dialogs.ItemTemplates;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;
using Lantetec.Domain.ViewModels.Dialogs;

namespace Lantetec.Domain.Services.SaleServices
{
    public class RefundService : BaseSaleService
    {
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly IAddItemToSaleService _addItemToSaleService;
        private readonly ILocalizer _localizer;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly ILogService _logService;
        private readonly IPromotionRepository _promotionRepository;
        private readonly ISaleStorageService _saleStorageService;
        private readonly INavigationService _navigationService;
        private readonly ISyncWebApi _syncWebApi;
        private readonly IPosTicketProcessService _posTicketProcessService;

        /// <summary>
        /// cardSchemaRepository, secondDeviceService and promotionSettingRepository are only handed
        /// to the base constructor; the other dependencies are also kept in fields for this class's
        /// own use.
        /// </summary>
        public RefundService(
            IDialogService dialogService,
            IGlobalState globalState,
            IAddItemToSaleService addItemToSaleService,
            ILocalizer localizer,
            IPosTicketStorage posTicketStorage,
            ILogService logService,
            IPromotionRepository promotionRepository,
            ISaleStorageService saleStorageService,
            INavigationService navigationService,
            IRepository<CardSchema> cardSchemaRepository,
            ISecondDeviceService secondDeviceService,
            IRepository<PromotionSetting> promotionSettingRepository,
            ISyncWebApi syncWebApi,
            IPosTicketProcessService posTicketProcessService)
                : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingRepository, promotionRepository, cardSchemaRepository)
        {
            _dialogService = dialogService;
            _globalState = globalState;
            _addItemToSaleService = addItemToSaleService;
            _localizer = localizer;
            _posTicketStorage = posTicketStorage;
            _logService = logService;
            _promotionRepository = promotionRepository;
            _saleStorageService = saleStorageService;
            _navigationService = navigationService;
            _syncWebApi = syncWebApi;
            _posTicketProcessService = posTicketProcessService;
        }

        /// <summary>
        /// Refunds a sale transaction with validation and reservation handling.
        /// </summary>
        /// <param name="sale">The sale to potentially refund.</param>
        /// <param name="lockSale">Wheter to lock the sale after refunding</param>
        /// <returns>Refund result.</returns>
        public async Task<RefundResult> Refund(Sale sale, bool lockSale, ITransactionDescriptor desc = null)
        {
            // The checks run in order and stop at the first failure. Failed() with no argument
            // reports ReservationFailed, even though no reservation has been attempted yet.
            if (!ValidateSale(sale))
                return RefundResult.Failed();

            if (!await ValidateSaleNotInProgress(sale))
                return RefundResult.Failed();

            if (!await ValidateOrderNotStarted(sale))
                return RefundResult.Failed();

            // A descriptor supplied by the caller skips the lookup. A null descriptor from the
            // lookup is turned into a failed result in HandleRefund.
            ITransactionDescriptor descriptor = desc ?? await GetTransactionDescriptor(sale);

            return await HandleRefund(sale, descriptor, lockSale);
        }


        /// <summary>
        /// Looks up sales directly by a refund reference, with no current-sale checks or
        /// descriptor. It returns null, not a failed RefundResult, when loading fails, nothing
        /// matches or nothing is selected, so callers must check for null before reading Result.
        /// This path does not call IsPosTicketUploaded.
        /// </summary>
        public async Task<RefundResult> Refund(string orderRefundReference, bool lockSale)
        {
            var result = await _syncWebApi.GetSalesForRefund(orderRefundReference);

            if (!result.Success)
            {
                await _dialogService.MessageTranslated("FailedToLoadTickets", "Message", "OK");
                return null;
            }

            if (!result.Sales.Any())
            {
                await _dialogService.MessageTranslated("NoTicketFound", "Message", "OK");
                return null;
            }

            Sale selectedSale;

            if (result.Sales.Count > 1)
            {
                // Candidates are shown newest first, ordered by TransactionDate.
                selectedSale = await SelectPosTicket(result.Sales.OrderByDescending(t => t.TransactionDate).ToList());
            }
            else
            {
                selectedSale = result.Sales.First();
            }

            // Only reachable from the selection branch, because the single-sale branch takes an
            // existing element; null here means the user cancelled the dialog.
            if (selectedSale == null)
            {
                await _dialogService.MessageTranslated("NoTicketFound", "Message", "OK");
                return null;
            }

            return await RefundInternal(selectedSale, lockSale);
        }



        private async Task<bool> ValidateOrderNotStarted(Sale sale)
        {
            // Any attached order info blocks the refund, whatever its contents.
            if (sale.PosTicketOrderInfo != null)
            {
                await _dialogService.MessageTranslated("OrderInProgress", "Message", "OK");
                return false;
            }

            return true;
        }

        private async Task<TransactionDescriptor> GetTransactionDescriptor(Sale sale)
        {
            return await TransactionDescriptor.GetTransactionDescriptor(sale, _navigationService, _globalState, _localizer, _dialogService);
        }

        /// <summary>
        /// Handles the refund process, including refreshing the sale from the server if needed.
        /// </summary>
        /// <param name="sale">The sale object</param>
        /// <param name="descriptor">The transaction descriptor.</param>
        /// <param name="lockSale">Wheter to lock the sale after refunding</param>
        private async Task<RefundResult> HandleRefund(Sale sale, ITransactionDescriptor descriptor, bool lockSale)
        {
            if (descriptor == null)
                return RefundResult.Failed();

            // Outside restaurant mode, a refund can only start while the current sale has no
            // lines.
            if (!_globalState.RestaurantMode && sale.SaleLines.Count > 0)
            {
                await _dialogService.Message(_localizer.Translate("NotPossibleCartIsNotEmpty"), "", "");
                return RefundResult.Failed();
            }

            // The sales are fetched again from the server by the descriptor's
            // TransactionIdentifier, so the refund works on the server's copy and not the
            // passed-in sale.
            var result = await _syncWebApi.GetSalesForRefund(descriptor.TransactionIdentifier);

            Sale selectedSale = await SelectSaleToRefund(result);

            // A null selection is passed on, and RefundInternal turns it into a failed result.
            return await RefundInternal(selectedSale, lockSale);
        }

        /// <summary>
        /// Shows a message and returns null when loading fails or finds nothing. refreshFunc is
        /// forwarded to the selection dialog; no caller in this class passes one.
        /// </summary>
        private async Task<Sale> SelectSaleToRefund(IGetSalesResult result, Func<Task<IList<Sale>>> refreshFunc = null)
        {
            if (!result.Success)
            {
                await _dialogService.MessageTranslated("FailedToLoadTickets", "Message", "OK");
                return null;
            }

            if (!result.Sales.Any())
            {
                await _dialogService.MessageTranslated("NoTicketFound", "Message", "OK");
                return null;
            }

            Sale selectedSale;

            if (result.Sales.Count > 1)
            {
                selectedSale = await SelectPosTicket(result.Sales.OrderByDescending(t => t.TransactionDate).ToList(), refreshFunc);
            }
            else
            {
                selectedSale = result.Sales.First();
            }

            if (selectedSale == null)
            {
                // A cancelled selection returns null with no message.
                return null;
            }
            else if (!_posTicketProcessService.IsPosTicketUploaded(selectedSale.Guid))
            {
                await _dialogService.MessageTranslated("PosTicketNotUploaded", "Message", "OK");
                return null;
            }


            _logService.Information(this, $"Selected {selectedSale?.Guid.ToString() ?? "<none>"} from {result.Sales.Count}", nameof(SelectSaleToRefund));

            return selectedSale;
        }

        private async Task<Sale> SelectPosTicket(IList<Sale> tickets, Func<Task<IList<Sale>>> refreshFunc = null)
        {
            var dataTemplate = new DataTemplate(typeof(PosTicketItemTemplate));

            // An empty search returns a copy of the full list. Otherwise it matches Remark as a
            // substring, ignoring case, so "abc" finds "Table ABC"; sales with a null Remark never
            // match a non-empty search.
            Func<string, IList<Sale>> searchPredicate = searchText => string.IsNullOrEmpty(searchText) ? new List<Sale>(tickets) :
                tickets.Where(x => x.Remark != null && x.Remark.ToLowerInvariant().Contains(searchText.ToLowerInvariant())).ToList();

            var selectTransactionTranslation = _localizer.Translate("SelectTransaction");

            DialogResult<Sale> dialogResult = await _dialogService.Select<Sale>(tickets, dataTemplate, title: selectTransactionTranslation,
                                        searchFunc: searchPredicate, refreshFunc: refreshFunc, placeHolder: _localizer.Translate("Remark"));

            // A dismissed dialog yields null, which callers treat as no selection.
            if (dialogResult.Success == false)
                return null;

            return dialogResult.Value;
        }


        /// <summary>
        /// Turns a chosen server sale into a refund sale. It rejects unusable sales, narrows the
        /// lines, reserves the original on the server, and only then builds the refund.
        /// </summary>
        private async Task<RefundResult> RefundInternal(Sale selectedSale, bool lockSale)
        {
            if (selectedSale == null)
                return RefundResult.Failed();

            // A sale linked to an order whose OrderId is 0 or null is rejected with the
            // RefundOfflineOrder message.
            if (selectedSale.PosTicketOrderInfo != null
                && (selectedSale.PosTicketOrderInfo.OrderId == 0 || selectedSale.PosTicketOrderInfo.OrderId == null))
            {
                await _dialogService.MessageTranslated("RefundOfflineOrder", "Message", "OK");
                return RefundResult.Failed();
            }

            if (_globalState.SolutionConfig.IsTicketingPOS)
            {
                // In ticketing mode, lines whose ItemNumber equals the number of the item returned
                // by GetInvoiceItem are removed from selectedSale itself. If no such item exists,
                // a warning is logged and every line is kept.
                var reservedItem = await _addItemToSaleService.GetInvoiceItem();

                if (reservedItem != null)
                {
                    selectedSale.SaleLines.RemoveAll(sl => sl.ItemNumber == reservedItem.Number);
                }
                else
                {
                    _logService.Warning(this, "Filter order lines - reserved item not found", nameof(RefundInternal));
                }

                // If that removal leaves no lines, nothing remains to refund.
                if (!selectedSale.SaleLines.Any())
                {
                    await _dialogService.MessageTranslated("CartIsEmpty", "Message", "OK");
                    return RefundResult.Failed();
                }

            }


            // A total quantity of zero is read as a sale that has already been refunded.
            if (selectedSale.TotalQty == 0)
            {
                await _dialogService.Message(_localizer.Translate("TransactionWasAlreadyRefunded"), "", "");
                return RefundResult.Failed();
            }

            // The promotions are only needed to ask the discount engine whether a partial refund
            // is allowed for this sale.
            var promotions = _promotionRepository.GetAll().Select(p => p.ToDomain()).ToList();

            Sale selected = null;

            // Check if the cart has sale lines that can be removed
            if (!DiscountEngineService.IsPartialRefundDisabled(selectedSale, promotions)
                && !_globalState.SolutionConfig.IsTicketingPOS)
            {
                // The line-picking dialog is skipped when any line has a related sale line, and
                // then the whole sale is refunded. Lines with zero quantity are removed first so
                // they are not offered.
                if (!selectedSale.SaleLines.Any(sl => sl.HasRelatedSaleLine))
                {
                    selectedSale.SaleLines.RemoveAll(c => c.Qty == 0);

                    var saleLinesViewModel = new SplitCartDialogViewModel(selectedSale, _localizer.Translate("Refund"), _localizer.Translate("RefundUserInfo"), _localizer, true);
                    var dialog = await _dialogService.ShowModalPage(saleLinesViewModel);
                    if (!dialog.DialogResultSuccess)
                        return RefundResult.Failed();

                    // If the dialog result is not a Sale, selected stays null and the flow falls
                    // back to the whole-sale confirmation below.
                    selected = dialog.Result as Sale;
                }
            }

            if (selected == null) // Default flow: ask user for refunding the whole Sale
            {
                // The whole-sale path refunds the object returned by Copy, and its TicketNumber
                // fills the confirmation text.
                selected = selectedSale.Copy();
                if (!await _dialogService.Confirm(
                    string.Format(_localizer.Translate("DoYouWantToRefundTicket"), selected.TicketNumber), "", "", ""))
                    return RefundResult.Failed();
            }

            // Reserve 
            var transactionGuid = selectedSale.Guid;
            // The reservation always uses the original sale's Guid, even when only some of its
            // lines were selected.
            var response = await _syncWebApi.ReserveOrder(transactionGuid);

            _logService.Information(this, response.ReservationStatus.ToString(), nameof(RefundInternal));

            // Treat response
            if (response.ReservationStatus == PosTicketReservationEnum.Success)
            {
                // StartRefund receives the selection (a subset or a copy), along with the
                // logged-in user, shift, location and device taken from global state.
                var refunded = Alvono.SaleEngine.Services.RefundService.StartRefund(
                      selected, 0, _globalState.LoggedUser.Id, _globalState.LoggedUser.Name, _globalState.LoggedUser.Number,
                      _globalState.ShiftId, _globalState.LocationId, _globalState.Location.Number, _globalState.DeviceId, _globalState.DeviceNumber);

                // The refund is locked when the caller asks for it or when the refund sale carries
                // a ReservationId.
                refunded.Locked = lockSale || refunded.ReservationId.HasValue;

                _logService.Information(this, $"Refunding of sale {transactionGuid} with {refunded.Guid} started", nameof(RefundInternal), ("SaleGuid", transactionGuid.ToString()));

                return RefundResult.Success(refunded);
            }
            else
            {
                // Handle failed reservation
                switch (response.ReservationStatus)
                {
                    case PosTicketReservationEnum.AlreadyReserved:
                        await _dialogService.Message(_localizer.Translate("SaleIsAlreadyBeingRefunded"), "", "");
                        return RefundResult.Failed(PosTicketReservationEnum.AlreadyReserved);

                    case PosTicketReservationEnum.SaleNotFound:
                        await _dialogService.Message(_localizer.Translate("SaleNotFoundForRefund"), "", "");
                        return RefundResult.Failed(PosTicketReservationEnum.SaleNotFound);

                    case PosTicketReservationEnum.PendingChanges:
                        await _dialogService.Message(_localizer.Translate("SalePendingChanges"), "", "");
                        return RefundResult.Failed(PosTicketReservationEnum.PendingChanges);

                    case PosTicketReservationEnum.ReservationFailed:
                        await _dialogService.Message(_localizer.Translate("RefundReservationFailed"), "", "");
                        return RefundResult.Failed(PosTicketReservationEnum.ReservationFailed);

                    default:
                        return RefundResult.Failed();
                }
            }

        }
    }

    /// <summary>
    /// Carries a refund outcome. On success, Result is Success and RefundedSale holds the new sale;
    /// on failure, RefundedSale is null and Result holds the status.
    /// </summary>
    public class RefundResult
    {
        public RefundResult(PosTicketReservationEnum result)
        {
            Result = result;
            RefundedSale = null;
        }

        public RefundResult(Sale refundedSale)
        {
            RefundedSale = refundedSale;
            Result = PosTicketReservationEnum.Success;
        }

        public PosTicketReservationEnum Result { get; set; }

        public Sale RefundedSale { get; set; }


        /// <summary>
        /// Without an argument, the failure status is ReservationFailed.
        /// </summary>
        public static RefundResult Failed(PosTicketReservationEnum result = PosTicketReservationEnum.ReservationFailed)
        {
            return new RefundResult(result);
        }

        public static RefundResult Success(Sale refunded)
        {
            return new RefundResult(refunded);
        }
    }
}
