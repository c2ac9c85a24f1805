/*
 * Prints a list of print lines, preferring a rendered image and falling back to line printing, and
 * asks the user whether to retry when printing fails. The printer comes from the print-service
 * factory on each use. In some receipt printing modes the dialog is shown on the main thread. A
 * retry calls the whole method again with the same arguments.
 */
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Interfaces;
using System.Diagnostics;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using System.Collections.Generic;
using System;
using Alvono.Forms.ActionHandlers;

namespace Lantetec.Domain.Services
{
    public class PrintHelperService
    {
        private readonly IPrintServiceFactory _printServiceFactory;
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly IMainThreadService _mainThreadService;
        /// <summary>
        /// Resolved through the factory on every access, so the printer follows the current
        /// external-printer setting.
        /// </summary>
        private IPrintService _printService => _printServiceFactory.GetPrinter();


        public PrintHelperService(IPrintServiceFactory printServiceFactory, ILocalizer localizer, ILogService logService, IDialogService dialogService, IGlobalState globalState, IMainThreadService mainThreadService)
        {
            _printServiceFactory = printServiceFactory;
            _localizer = localizer;
            _logService = logService;
            _dialogService = dialogService;
            _globalState = globalState;
            _mainThreadService = mainThreadService;
        }

        /// <summary>
        /// Null or empty input prints nothing. Each accepted retry nests another call, so retries
        /// continue for as long as the user keeps accepting. Declining rethrows the first failure
        /// only when throwExOnCancel is true; otherwise the failure ends here after being logged.
        /// </summary>
        public async Task PrintWithRetry(List<PrintLineBase> printObjects, Guid? saleGuid = null, bool throwExOnCancel = false)
        {
            if (printObjects != null && printObjects.Count > 0)
            {
                (string Key, string Value) context = saleGuid != null ? ("SaleGuid", saleGuid.ToString()) : (null, null);
                var printingException = default(Exception);
                try
                {
                    // The "Printing" entry is written only when a sale guid was given.
                    if (context.Key != null || context.Value != null)
                    {
                        _logService.Information(this, $"Printing", context: context);
                    }

                    var sw = new Stopwatch();
                    sw.Start();
                    byte[] image = _printServiceFactory.ConvertToBytes(printObjects);
                    _logService.Information(this, $"Converting printLines to image took {sw.Elapsed.TotalSeconds} seconds");
                    sw.Stop();

                    _logService.Information(this, $"Convert printlines to image {(image == null ? "falied" : "success")}");
                    // A null image from the converter sends the raw lines to the printer instead
                    // of an image.
                    if (image == null)
                    {
                        _printService.PrintLines(printObjects);
                    }
                    else
                    {
                        _printService.Print(image);
                    }
                }
                catch (Exception ex)
                {
                    printingException = ex;
                    _logService.Exception(this, ex, context: context);
                    // In Browser and PaymentProvider modes the retry dialog is marshalled to the
                    // main thread explicitly. Other modes use the dialog service's own main-thread
                    // OK dialog.
                    if (_globalState.ReceiptPrintingMode == ReceiptPrintingMode.Browser ||
                        _globalState.ReceiptPrintingMode == ReceiptPrintingMode.PaymentProvider
                    )
                    {
                        // have to use the main thread here because we normally want to use androids 'named-thread' to print the receipt
                        var printFailed = await _mainThreadService.InvokeOnMainThreadAsync(() => _dialogService.Show(_localizer.Translate("PrintRetry"), Alvono.Base.Base.Enums.FontIconEnum.Print, _localizer.Translate("PrintFailed")));

                        // True from the dialog means the user chose to retry.
                        if (printFailed)
                        {
                            await PrintWithRetry(printObjects, saleGuid, throwExOnCancel);
                        }
                        else if (throwExOnCancel)
                        {
                            throw printingException;
                        }
                    }
                    else
                    {
                        var msg = await _dialogService.ShowOkWithMainThread(_localizer.Translate("PrintRetry"), Alvono.Base.Base.Enums.FontIconEnum.Print, _localizer.Translate("PrintFailed"));
                        if (msg)
                        {
                            await PrintWithRetry(printObjects, saleGuid, throwExOnCancel);
                        }
                        else if (throwExOnCancel)
                        {
                            throw printingException;
                        }
                    }
                }
            }
        }
    }
}
