/*
 * Asks the user to type a barcode and publishes it as a BarcodeScanned app event, so typed and
 * scanned barcodes reach the same handlers. A cancelled prompt publishes nothing.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices;

public class BarcodeService
{
    private readonly IDialogService _dialogService;
    private readonly ILocalizer _localizer;
    private readonly IAppMessageService _messageService;

    public BarcodeService(
        IDialogService dialogService,
        ILocalizer localizer,
        IAppMessageService messageService
    )
    {
        _dialogService = dialogService;
        _localizer = localizer;
        _messageService = messageService;
    }

    public async Task EnterBarcode()
    {
        var result = await _dialogService.GetStringInput(_localizer.Translate("EnterBarcode"));
        if (result.Success == false)
            return;

        _messageService.Publish(AppEvent.BarcodeScanned, result.Value!);
    }
}
