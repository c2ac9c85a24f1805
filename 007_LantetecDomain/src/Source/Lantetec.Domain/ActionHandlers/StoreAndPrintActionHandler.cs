/*
 * Stores each POS ticket that reaches this handler and, when its type and state call for it,
 * prints the ticket first. Handle builds print lines through PreparePrintPosTicket, which also
 * attaches them to the ticket. PrintPosTicket then runs three steps in order: the receipt, then
 * entry or order tickets, then the EFT merchant copy. Every step prints through
 * PrintHelperService.PrintWithRetry, except entry tickets when a Boca printer is configured. Print
 * errors are swallowed in Handle, so the ticket is written to the record repository whether or not
 * printing worked, together with the guid of any ticket it refunds or copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Utils;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Interfaces;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Enum;

namespace Lantetec.Domain.ActionHandlers
{
    public class StoreAndPrintActionHandler : IActionHandler
    {
        private readonly IPosTicketRecordRepository _posTicketRecordRepository;
        private readonly ILogService _logService;
        private readonly IPrintServiceFactory _printServiceFactory;
        private readonly PrintHelperService _printHelperService;
        private readonly TicketFormatService _ticketFormatService;
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly IReceiptConfigurationRepository _receiptConfigurationRepository;
        private readonly BocaPrinterService _bocaPrinterService;
        private readonly ITransactionDescriptor _transactionDescriptor;
        /// <summary>
        /// Read only in Handle: a ticket whose type is not listed is stored without being printed,
        /// even when print lines were built for it.
        /// </summary>
        private readonly TicketTypeEnum[] _printableTicketTypes;

        public StoreAndPrintActionHandler(IPosTicketRecordRepository posTicketRecordRepository, ILogService logService, IPrintServiceFactory printServiceFactory,
            PrintHelperService printHelperService, TicketFormatService ticketFormatService, IDialogService dialogService, IGlobalState globalState,
            ILocalizer localizer, IReceiptConfigurationRepository receiptConfigurationRepository, BocaPrinterService bocaPrinterService,
            ITransactionDescriptor transactionDescriptor)
        {
            _posTicketRecordRepository = posTicketRecordRepository;
            _logService = logService;
            _printServiceFactory = printServiceFactory;
            _printHelperService = printHelperService;
            _ticketFormatService = ticketFormatService;
            _dialogService = dialogService;
            _globalState = globalState;
            _localizer = localizer;
            _receiptConfigurationRepository = receiptConfigurationRepository;
            _bocaPrinterService = bocaPrinterService;
            _transactionDescriptor = transactionDescriptor;
            // the tickets a customer or the cashier takes along: receipts, their copies, cash counts and printed tickets
            _printableTicketTypes = new[]
            {
                TicketTypeEnum.RECEIPT, TicketTypeEnum.RECEIPT_UPFRONT, TicketTypeEnum.Refund, TicketTypeEnum.Copy, TicketTypeEnum.CASHCOUNT,
                TicketTypeEnum.CASHCOUNT_UPFRONT, TicketTypeEnum.BalanceCheck, TicketTypeEnum.BalanceDeposit, TicketTypeEnum.PrintTickets,
                TicketTypeEnum.ReceiptOut, TicketTypeEnum.KitchenOutAndSale, TicketTypeEnum.TicketPreviewPrinted,
            };
        }

        /// <summary>
        /// Each read asks the factory again, with no caching here. A null printer makes
        /// PreparePrintPosTicket return null, which in turn makes Handle skip printing.
        /// </summary>
        private IPrintService _printService => _printServiceFactory.GetPrinter();

        public ActionHandlerEnum Action => ActionHandlerEnum.StorePosTicket;
        public ActionHandlerPriority Priority => ActionHandlerPriority.NoRetrySucceed;

        public async Task<ActionHandleResult> Handle(object data)
        {
            var posTicket = data as PosTicket;
            List<PrintLineBase> printLines = null;
            // Lines are built for finished tickets and for any ticket not yet printed. An
            // unfinished ticket that is already printed gets no lines, so it is neither formatted
            // nor printed.
            if (posTicket.IsFinished || !posTicket.Printed)
            {
                printLines = PreparePrintPosTicket(posTicket);
            }

            var posTicketRefundInfo = posTicket.GetFirstOfType<PosTicketRefundInfo>();
            var posTicketPrintCopy = posTicket.GetFirstOfType<PosTicketPrintCopy>();

            // Example: a refund carrying PosTicketRefundInfo uses that guid even if it also holds
            // a print copy. A plain copy uses its original ticket's guid, and any other ticket
            // passes Guid.Empty.
            var originalGuid = posTicketRefundInfo?.Guid ?? posTicketPrintCopy?.OriginalPosTicket?.Guid ?? Guid.Empty;

            // Printing needs all of these: a type in the list, lines from a printer, and a
            // finished ticket that is not yet printed. CASHCOUNT and CASHCOUNT_UPFRONT tickets
            // also need PrintCashcountReport set, while every other listed type ignores that flag.
            if (_printableTicketTypes.Contains(posTicket.TicketTypeEnum) &&
                printLines != null &&
                !posTicket.Printed &&
                posTicket.IsFinished 
                && (_globalState.PrintCashcountReport || 
                    (posTicket.TicketTypeEnum  != TicketTypeEnum.CASHCOUNT && posTicket.TicketTypeEnum  != TicketTypeEnum.CASHCOUNT_UPFRONT))
                )
            {
                try
                {
                    // The print work runs on a thread-pool thread but is awaited, so storing below
                    // still waits until printing ends or fails.
                    await Task.Run(async () =>
                    {
                        await PrintPosTicket(posTicket, printLines);
                    });
                }
                catch (Exception)
                {
                    // logged in PrintPosTicket: the ticket is stored below all the same
                }
            }

            // By this point PreparePrintPosTicket has already appended its PosTicketPrintObjects
            // to the ticket, so the stored record carries the formatted lines.
            var record = _posTicketRecordRepository.AddPosTicket(posTicket, originalGuid);
            _logService.Information<StoreAndPrintActionHandler>(this, $"PosTicket stored, length {record.SerializedPosTicket.Length}", "Handle", posTicket.LogContext);

            return ActionHandleResult.Success();
        }

        /// <summary>
        /// There is nothing to reverse: the ticket stays stored and printed, and success is
        /// reported.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }

        #region Manage Ticket print

        /// <summary>
        /// Returns null without formatting when the factory gives no printer. Otherwise the width
        /// falls back to the factory's PrintWidthInChars, and the formatted lines are appended to
        /// the ticket's objects and returned. Any exception is logged and rethrown. Handle calls
        /// this outside its try block, so such an error leaves Handle before the ticket is stored.
        /// </summary>
        public virtual List<PrintLineBase> PreparePrintPosTicket(PosTicket posTicket, int? printWidthInChars = null)
        {
            try
            {
                if (_printService != null)
                {
                    if (printWidthInChars == null)
                        printWidthInChars = _printServiceFactory.PrintWidthInChars;

                    var rc = _receiptConfigurationRepository.GetFirst();

                    // Header and footer rows come from the first receipt configuration, sorted by
                    // Order. With no configuration, rc is null and the ?? yields empty lists
                    // rather than null.
                    var header = rc?.ReceiptConfigurationRows
                             .Where(c => c.Type == ReceiptConfigurationRowTypeEnum.Header)
                             .OrderBy(x => x.Order)
                             .Select(c => c.MapConfigRowToPrintLine())
                             .ToList() ?? new List<PrintLineBase>();

                    var footer = rc?.ReceiptConfigurationRows
                        .Where(c => c.Type == ReceiptConfigurationRowTypeEnum.Footer)
                        .OrderBy(x => x.Order)
                        .Select(c => c.MapConfigRowToPrintLine())
                        .ToList() ?? new List<PrintLineBase>();

                    var barcodeContent = _transactionDescriptor.CreateBarcode(posTicket);
                    var printLines = PosTicketFormatterService.FormatPosTicket(
                        new ReceiptInfo(posTicket, 
                                        _globalState.Location.Number,
                                        _globalState.LocationName, 
                                        printWidthInChars.Value, 
                                        GlobalConstants.CurrencyShortName, 
                                        _globalState.CountryISOCode, 
                                        barcodeContent, 
                                        _globalState.AskCustomerInfo, 
                                        _globalState.CompanyName, 
                                        _globalState.ShiftId,
                                        _globalState.UseVat,
                                        _globalState.EnforceEnterAmount,
                                        _globalState.CashcountEntry,
                                        _globalState.CashcountMode,
                                        _globalState.PrintKitchenRemarkArea,
                                        rc?.LogoFileContent,
                                        header,
                                        footer,
                                        _globalState.ReceiptBarcodeMode,
                                        _globalState.OrderNumberPrinting));

                    // Each call adds a new entry, so formatting one ticket twice leaves two
                    // print-object entries on it.
                    posTicket.Objects.Add(new PosTicketPrintObjects { PrintLines = printLines });

                    return printLines;
                }
                return null;
            }
            catch (Exception e)
            {
                _logService.Exception<StoreAndPrintActionHandler>(e, false);
                throw;
            }
        }

        /// <summary>
        /// Only RECEIPT and RECEIPT_UPFRONT follow the receipt printing mode. Every other type,
        /// Refund and Copy included, prints without asking.
        /// </summary>
        protected async Task PrintReceipt(TicketTypeEnum ticketType, List<PrintLineBase> lines, Guid guid)
        {
            if (ticketType == TicketTypeEnum.RECEIPT || ticketType == TicketTypeEnum.RECEIPT_UPFRONT)
            {
                // A ReceiptPrintingMode value with no case below prints nothing.
                switch (_globalState.ReceiptPrintingMode)
                {
                    case ReceiptPrintingMode.Always:
                        await _printHelperService.PrintWithRetry(lines, guid);
                        break;

                    case ReceiptPrintingMode.Ask:
                        if (await _dialogService.Confirm(_localizer.Translate("AskPrint")))
                        {
                            await _printHelperService.PrintWithRetry(lines, guid);
                        }
                        break;

                    case ReceiptPrintingMode.Never:
                        // In Never mode a receipt still prints when IsBtnPrintReceiptBehavior is
                        // set.
                        if (_globalState.IsBtnPrintReceiptBehavior)
                        {
                            await _printHelperService.PrintWithRetry(lines, guid);
                        }
                        break;
                }
            }
            else
            {
                await _printHelperService.PrintWithRetry(lines, guid);
            }
        }

        /// <summary>
        /// Refunds never print tickets. A sale prints when any item allows ticket printing or the
        /// ticket carries order info, on the Boca printer if configured and through the text
        /// formatter otherwise.
        /// </summary>
        protected Task PrintTickets(PosTicket posTicket)
        {
            if (posTicket.GetObjectsOfType<PosTicketRefundInfo>().Any())
                return Task.CompletedTask;

            if (posTicket.GetObjectsOfType<PosTicketItemSale>().Any(x => x.TicketDetails != null && x.TicketDetails.CanPrintTickets) ||
                posTicket.GetObjectsOfType<PosTicketOrderInfo>().Any())
            {
                if (_bocaPrinterService.IsConfigured)
                {
                    // The Boca call is synchronous, so the task returned is already complete.
                    _bocaPrinterService.PrintTickets(posTicket);
                    return Task.CompletedTask;
                }
                else
                {
                    return _printHelperService.PrintWithRetry(_ticketFormatService?.FormatTicket(posTicket), posTicket.Guid);
                }
            }

            // When neither case above applies, a copy reprints only if its original ticket held
            // order info. The formatter is given the copy itself, not the original.
            var printCopy = posTicket.GetObjectsOfType<PosTicketPrintCopy>().FirstOrDefault();
            if (printCopy != null)
                if (printCopy.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().Any())
                    return _printHelperService.PrintWithRetry(_ticketFormatService?.FormatTicket(posTicket), posTicket.Guid);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing happens for tickets without EFT payments.
        /// </summary>
        protected async Task PrintEftMerchantCopy(PosTicket posTicket)
        {
            var eftPayments = posTicket.GetObjectsOfType<PosTicketEftPayment>();

            if (!eftPayments.Any())
            {
                return;
            }

            // A successful payment that needs a signature always prints after a message, whatever
            // the mode. Otherwise Ask prints only if the user confirms, Info prints after a
            // message, and any other mode returns without printing.
            if (eftPayments.Any(x => x.Successful && x.SignatureRequired))
            {
                await _dialogService.MessageTranslated("MerchantCopySign", "Message", "OK");
            }
            else if (_globalState.EftReceiptMerchantCopyPrintMode == EftReceiptMerchantCopyPrintModeEnum.Ask
                     && !await _dialogService.Confirm(_localizer.Translate("MerchantCopyAsk")))
            {
                return;
            }
            else if (_globalState.EftReceiptMerchantCopyPrintMode == EftReceiptMerchantCopyPrintModeEnum.Info)
            {
                await _dialogService.MessageTranslated("MerchantCopyInfo", "Message", "OK");
            }
            else if (_globalState.EftReceiptMerchantCopyPrintMode != EftReceiptMerchantCopyPrintModeEnum.Ask)
            {
                return;
            }

            var merchantCopyLines = new List<PrintLineBase>();

            eftPayments.ForEach(eftPayment =>
            {
                // Failed payments and payments without lines add nothing. If no payment qualifies,
                // only the two trailing empty lines are sent.
                if (eftPayment.Successful && eftPayment.TicketPrintLines != null)
                {
                    // Print the merchant copy (we exclude the last 2 lines)
                    merchantCopyLines.Add(new PrintLineText { Center = new PrintObject { Text = _localizer.Translate("MerchantCopyPrint") } });
                    // With fewer than two lines, Take gets a count of zero or less and adds no
                    // payment lines, leaving just the heading.
                    merchantCopyLines.AddRange(eftPayment.TicketPrintLines.Take(eftPayment.TicketPrintLines.Count - 2));

                    // Adds space, a signature label and a line to sign on, followed by blank feed.
                    if (eftPayment.SignatureRequired)
                    {
                        merchantCopyLines.Add(new PrintLineEmpty(2));
                        merchantCopyLines.Add(new PrintLineText { Left = new PrintObject { Text = _localizer.Translate("MerchantCopySignature") } });
                        merchantCopyLines.Add(new PrintLineEmpty(2));
                        merchantCopyLines.Add(new PrintLineText { Left = new PrintObject { Text = "------------------------------" } });
                        merchantCopyLines.Add(new PrintLineEmpty(4));
                    }
                }
            });

            merchantCopyLines.Add(new PrintLineEmpty(2));

            await _printHelperService.PrintWithRetry(merchantCopyLines, posTicket.Guid, throwExOnCancel: false);

            return;
        }

        /// <summary>
        /// A step that throws skips the later ones. The exception is logged here and rethrown to
        /// Handle, where it is ignored.
        /// </summary>
        protected virtual async Task PrintPosTicket(PosTicket posTicket, List<PrintLineBase> lines)
        {
            try
            {
                await PrintReceipt(posTicket.TicketTypeEnum, lines, posTicket.Guid);
                await PrintTickets(posTicket);
                await PrintEftMerchantCopy(posTicket);
            }
            catch (Exception e)
            {
                _logService.Exception<StoreAndPrintActionHandler>(e, false);
                throw;
            }
        }

        #endregion Manage Ticket print
    }
}
