/*
 * Reprints earlier sales in three ways: the last sale as an invoice, a given ticket as a copy, and
 * the last sale either through the eKasa re-export action or as a local copy. The copy paths share
 * a sequence. They select the logged-in user, build an empty Copy ticket from global state and
 * that user, and convert the source ticket to a Sale. Then MergeAsync may add barcoded ticket
 * lines the user picks, and a PosTicketPrintCopy that refers to the source ticket is appended
 * before the ticket is stored. Both last-sale paths read the newest record from the repository and
 * deserialize its stored JSON.
 */
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.ViewModels.Dialogs;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Enums;

namespace Lantetec.Domain.Services.SaleServices
{
    public class ReprintService
    {
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly IActionHandlerManager _actionHandlerManager;
        private readonly IUserService _userService;
        private readonly IPosTicketRecordRepository _posTicketRecordRepository;
        private readonly ILocalizer _localizer;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IInvoicePrinterService _invoicePrinterService;

        public ReprintService(IGlobalState globalState, IDialogService dialogService,
            IActionHandlerManager actionHandlerManager, IUserService userService,
            IPosTicketRecordRepository posTicketRecordRepository, ILocalizer localizer,
            IPosTicketStorage posTicketStorage, IInvoicePrinterService invoicePrinterService)
        {
            _globalState = globalState;
            _dialogService = dialogService;
            _actionHandlerManager = actionHandlerManager;
            _userService = userService;
            _posTicketRecordRepository = posTicketRecordRepository;
            _localizer = localizer;
            _posTicketStorage = posTicketStorage;
            _invoicePrinterService = invoicePrinterService;
        }

        /// <summary>
        /// Asks for confirmation before any lookup, and returns silently if it is declined. Nothing
        /// is stored, and no copy ticket is created; the rebuilt Sale goes straight to the invoice
        /// printer.
        /// </summary>
        public async Task ReprintLastSaleInvoice()
        {
            if (!await _dialogService.Confirm(_localizer.Translate("InvoicePrintingConfirm"), "", "", ""))
                return;
                
            // No record means no sale has been stored yet, so the user gets a translated message
            // instead of a print.
            var posTicketRecord = _posTicketRecordRepository.GetLastSale();
            if (posTicketRecord == null)
            {
                await _dialogService.Message(_localizer.Translate("NoLastSaleFound"), "", "");
                return;
            }

            var sale = PosTicketConverter.ConvertPosTicketToSale(
                JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(
                    posTicketRecord.SerializedPosTicket,
                    new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })
                );
            
            await _invoicePrinterService.PrintInvoice(sale);
        }

        /// <summary>
        /// Builds and stores a copy ticket for the given ticket without asking the user about
        /// ticket lines. If no user is selected, it returns before anything is built.
        /// </summary>
        public async Task ReprintSale(Alvono.Base.PosTicket.Base.PosTicket p)
        {
            var user = await _userService.SelectLoggedUser();

            if (user == null)
                return;

            var posTicket = MakeNewTicket(user);

            var sale = PosTicketConverter.ConvertPosTicketToSale(p);

            // Passing false skips the split dialog, so MergeAsync adds no lines here. The count
            // below therefore reflects only what the freshly built ticket already holds.
            await MergeAsync(p, posTicket, sale, false);

            var posTicketPrintCopy = new PosTicketPrintCopy(p);
            
            // The print-copy record carries the number of item-sale objects on the copy ticket at
            // this point, so it must run after MergeAsync has added its lines.
            posTicketPrintCopy.PrintedTicketsCount = posTicket.GetObjectsOfType<PosTicketItemSale>().Count();

            posTicket.Objects.Add(posTicketPrintCopy);

            // A failed store only shows a message; there is no retry and no rollback.
            var success = await _posTicketStorage.StorePosTicket(posTicket);

            if (!success)
                await _dialogService.MessageTranslated("OperationFailed", "Message", "OK");
        }

        /// <summary>
        /// With eKasa enabled, only the re-export handler runs, without an argument and under a
        /// progress indicator. Otherwise the last sale is exported again by its Guid and then
        /// stored as a local copy, as ReprintSale does, but with the line-selection dialog shown.
        /// </summary>
        public async Task ReprintLastSale()
        {
            if (_globalState.IsEnabledEkasa)
            {
                await _dialogService.WithProgress(() => _actionHandlerManager.Handle(ActionHandlerEnum.ExportSaleToEKasaAgainActionHandler));
            }
            else
            {
                var user = await _userService.SelectLoggedUser();

                // A cancelled user selection ends the call before the repository or handler is
                // touched.
                if (user == null)
                    return;

                var posTicketRecord = _posTicketRecordRepository.GetLastSale();

                if (posTicketRecord == null)
                {
                    await _dialogService.Message(_localizer.Translate("NoLastSaleFound"), "", "");
                    return;
                }

                // The handler runs before the copy is built, so a Failure result stops the reprint
                // and shows the handler's own message.
                var result = await _actionHandlerManager.Handle(ActionHandlerEnum.ExportSaleToEKasaAgainActionHandler, posTicketRecord.Guid);

                if (result.Result == ActionHandleAggregatedResult.ResultType.Failure)
                {
                    await _dialogService.Message(result.Message, "", "");
                    return;
                }

                var lastSale = JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(
                    posTicketRecord.SerializedPosTicket,
                    new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    });

                var posTicket = MakeNewTicket(user);

                var sale = PosTicketConverter.ConvertPosTicketToSale(lastSale);

                // This relies on the default openSplitDialog of true, so the user can choose which
                // barcoded tickets go on the copy.
                await MergeAsync(lastSale, posTicket, sale);

                var posTicketPrintCopy = new PosTicketPrintCopy(lastSale);
                
                posTicketPrintCopy.PrintedTicketsCount = posTicket.GetObjectsOfType<PosTicketItemSale>().Count();

                posTicket.Objects.Add(posTicketPrintCopy);

                var success = await _posTicketStorage.StorePosTicket(posTicket);

                if (!success)
                    await _dialogService.MessageTranslated("OperationFailed", "Message", "OK");
            }
        }

        /// <summary>
        /// Every copy ticket gets type Copy, with shift, company, location and device from global
        /// state and the operator from the chosen user.
        /// </summary>
        private Alvono.Base.PosTicket.Base.PosTicket MakeNewTicket(User user)
        {
            return new Alvono.Base.PosTicket.Base.PosTicket(TicketTypeEnum.Copy, 0, _globalState.ShiftId, user.Id, user.Name, _globalState.CompanyId, _globalState.LocationId, _globalState.DeviceId, _globalState.Location.Number, user.Number);
        }

        /// <summary>
        /// Acts only on non-refund sales that have at least one line with ticket barcodes;
        /// otherwise the copy ticket is left unchanged. It first collects the barcoded lines into a
        /// separate Sale. It then adds lines rebuilt from the first online order's barcodes, one
        /// per distinct combination of the seven grouped fields. For example, three barcodes that
        /// share a description, price, variant, validity, print info, timeslot and item number
        /// become one line with Qty 3.
        /// </summary>
        private async Task MergeAsync(Alvono.Base.PosTicket.Base.PosTicket lastSale, Alvono.Base.PosTicket.Base.PosTicket posTicket, Sale sale, bool openSplitDialog = true)
        {
            if (!sale.IsRefund && sale.SaleLines.Any(x => x.TicketDetails != null && x.TicketDetails.Barcodes.Any()))
            {
                var returnSale = new Sale();
                
                sale.SaleLines.Where(x => x.TicketDetails != null && x.TicketDetails.Barcodes.Any()).ToList().ForEach(returnSale.SaleLines.Add);
                // Offline orders are ignored; only the first order info that is not offline
                // contributes barcodes.
                if (lastSale.GetObjectsOfType<PosTicketOrderInfo>().Any(o => !o.IsOfflineOrder))
                {
                    var orderInfo = lastSale.GetObjectsOfType<PosTicketOrderInfo>().First(o => !o.IsOfflineOrder);
                    foreach (var group in orderInfo.Barcodes
                        .GroupBy(x => new
                        {   
                            x.ItemDescription,
                            x.Price,
                            x.VariantDescription,
                            x.ValidTimeInMinutes,
                            x.PrintTicketInfo,
                            x.Timeslot,
                            x.ItemNumber,
                        }))
                    {
                        returnSale.AddSaleLine(new SaleLine
                        {
                            ItemDescription = group.Key.ItemDescription,
                            ProductTitle = group.Key.ItemDescription,
                            Price = group.Key.Price,
                            Qty = group.Count(),
                            VariantDescription = $"{group.Key.VariantDescription} {orderInfo.OrderReference}",
                            ItemNumber = group.Key.ItemNumber,
                            TicketDetails = new PosTicketTicketDetails
                            {
                                ValidTimeInMinutes = group.Key.ValidTimeInMinutes,
                                KioskMemo = group.Key.PrintTicketInfo,
                                Timeslot = group.Key.Timeslot
                            }
                        });
                    }
                }

                // When the dialog is disabled, the collected Sale is built but never used.
                if (openSplitDialog)
                {
                    var dialog = new SplitCartDialogViewModel(returnSale, _localizer.Translate("CopyTickets"), "", _localizer, true)
                    {
                        OkText = "Select",
                        CancelText = "No ticket"
                    };
                    var result = await _dialogService.ShowModalPage(dialog);

                    // A cancelled dialog adds nothing, which the "No ticket" button leads to.
                    if (result.DialogResultSuccess)
                    {
                        // Only lines the user kept with a positive quantity are converted to
                        // ticket items.
                        var posTicketLines = (result.Result as Sale).SaleLines
                            .Where(x => x.Qty > 0)
                            .Select(line => SaleConverter.ConvertSaleLineToPosTicketItemSale(line, _globalState.CompanyId))
                            .ToList();
                        var orderInfo = lastSale.GetObjectsOfType<PosTicketOrderInfo>().Where(o => !o.IsOfflineOrder).FirstOrDefault();
                        if (orderInfo != null)
                        {
                            // Barcodes are handed out per item number. Each line takes up to its
                            // Qty unused barcodes with the same item number, price and timeslot,
                            // and the taken list stops one barcode from going to two lines. For
                            // example, with three matching barcodes and lines of Qty 1 and Qty 2,
                            // the first line gets one barcode and the second gets the other two.
                            // If fewer barcodes match, a line gets fewer barcodes than its
                            // quantity.
                            foreach (var group in orderInfo.Barcodes.GroupBy(x => x.ItemNumber))
                            {
                                var taken = new List<string>();
                                posTicketLines.Where(x => x.ItemNumber == group.Key)
                                   .ToList()
                                   .ForEach(x =>
                                   {
                                       x.TicketDetails.Barcodes = orderInfo.Barcodes.Where(b => b.ItemNumber == group.Key && b.Price == x.Price && b.Timeslot == x.TicketDetails.Timeslot && !taken.Contains(b.Barcode)).Take((int)x.Qty).Select(y => y.Barcode).ToList();
                                       taken.AddRange(x.TicketDetails.Barcodes);
                                   });
                            }
                        }
                        // The lines are appended before the caller counts the ticket's item-sale
                        // objects.
                        posTicketLines.ForEach(posTicket.Objects.Add);
                    }
                }
            }
        }
    }

}
