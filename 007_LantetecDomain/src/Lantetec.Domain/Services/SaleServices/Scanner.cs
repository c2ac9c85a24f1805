/*
 * Opens the device scanner with a translated prompt and a translated Enter button label. Each
 * scanned result is republished unchanged as an AppEvent.BarcodeScanned message through
 * IAppMessageService, so subscribers receive it without using the scanner service. An error while
 * publishing is shown to the user as a message dialog, while an error while activating the scanner
 * is only logged.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using System;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class Scanner
    {
        private readonly IAppMessageService _appMessageService;
        private readonly IScannerService _scannerService;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly ILogService _logService;

        public Scanner(IAppMessageService appMessageService, IScannerService scannerService, ILocalizer localizer, IDialogService dialogService, ILogService logService)
        {
            _appMessageService = appMessageService;
            _scannerService = scannerService;
            _localizer = localizer;
            _dialogService = dialogService;
            _logService = logService;
        }

        public void ScannerAction()
        {
            try
            {
                _scannerService.ActivateScan(_localizer.Translate("ScanItemCode"), async (result) =>
                {
                    try
                    {
                        _appMessageService.Publish(AppEvent.BarcodeScanned, result);
                    }
                    catch (Exception ex)
                    {
                        // Shows only the exception text, with an empty title and empty button
                        // label.
                        await _dialogService.Message(ex.Message, "", "");
                    }
                }, _localizer.Translate("Enter"));
            }
            catch (Exception ex)
            {
                // Exceptions thrown by ActivateScan itself are logged rather than shown.
                _logService.Exception(this, ex);
            }
        }
    }
}
