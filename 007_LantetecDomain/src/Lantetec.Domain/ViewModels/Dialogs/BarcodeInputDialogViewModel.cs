/*
 * Dialog view model that collects a barcode either typed on an alphanumeric keypad or delivered by
 * a scan. The constructor wires the scan command to the scanner's action. InitializeAsync
 * subscribes the instance to BarcodeScanned app messages, and Handle then copies each non-blank
 * string payload into InputText. The subscription exists only once InitializeAsync has run, so
 * scans published before that are not received here.
 */
using System;
using System.Windows.Input;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.SaleServices;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class BarcodeInputDialogViewModel : InputValueDialogViewModel<string>, IAppMessageReceiver
    {
        private readonly ILogService _logService;
        private readonly IAppMessageService _appMessageService;
        private readonly CommandFactory _commandFactory;

        public BarcodeInputDialogViewModel(
            ILocalizer localizer,
            ILogService logService,
            IAppMessageService appMessageService,
            CommandFactory commandFactory,
            Scanner scanner)
            : base(localizer)
        {
            _logService = logService;
            _appMessageService = appMessageService;
            _commandFactory = commandFactory;
            KeyPad = KeyPadEnum.Alpha;
            // Both commands are built through the factory with this view model type and a command
            // name. The test command publishes a fixed string as if the scanner had read it, so it
            // travels the same message path as a real scan.
            ScanActionCommand = commandFactory.CreateCommand<BarcodeInputDialogViewModel>("Scan", scanner.ScannerAction);
            ExecuteTestScanCommand = commandFactory.CreateCommand<BarcodeInputDialogViewModel>("TestScan", () =>
            {
                appMessageService.Publish(AppEvent.BarcodeScanned, "111");
            });
        }

        public ICommand ScanActionCommand { get; }

        public ICommand ExecuteTestScanCommand { get; }

        public override System.Threading.Tasks.Task InitializeAsync()
        {
            _appMessageService.Subscribe(this, new System.Collections.Generic.List<AppEvent> { AppEvent.BarcodeScanned });
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void Handle(AppEvent appMessage, object data)
        {
            if (data is string barcode && !string.IsNullOrWhiteSpace(barcode))
            {
                try
                {
                    InputText = barcode;
                }
                catch (Exception ex)
                {
                    _logService.Exception<BarcodeInputDialogViewModel>(ex);
                }
                finally
                {
                    // IsBusy is cleared whether or not setting InputText threw, so a failure here
                    // does not leave the dialog busy.
                    IsBusy = false;
                }
            }
        }
    }
}
