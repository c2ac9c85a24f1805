/*
 * Runs card sales, refunds and receipt reprints on an external payment terminal, chosen from the
 * provider type at construction, while a progress dialog is shown. StartPaymentProcess and Reprint
 * first build the dialog view model. StartTransactionWithDialog then resets the shared result and
 * calls DoTransaction, which opens the device on first use and starts the command. It then polls
 * every 100 ms until the shared cancellation token is cancelled. The device's message, print and
 * pinpad-state events fill in the result, append receipt lines and update the dialog, and the
 * message handler or a failure in DoTransaction cancels the token to end the wait. Each call
 * overwrites the result, token source and dialog fields.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;
using Lantetec.Domain.EftDevices;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Utils;
using static Lantetec.Domain.Utils.EftDeviceBase;

namespace Lantetec.Domain.Services
{
    public class ExternalPinPadService : IPinPadService
    {
        private readonly ILogService _logservice;
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;

        /// <summary>
        /// Stays null when the provider type matches none of the four cases in InitDevice; both
        /// public entry points then return an error result without showing a dialog.
        /// </summary>
        private GuiDevice _eftDevice;
        /// <summary>
        /// Shared between the transaction flow and the device event handlers:
        /// StartTransactionWithDialog replaces it on every attempt, and the handlers write into
        /// whichever instance is current when they fire.
        /// </summary>
        private EftPaymentResult _paymentResult;

        private EftPaymentRequest _eftPaymentRequest;
        /// <summary>
        /// Cancelling this token is the only thing that ends the polling wait in
        /// StartTransactionWithDialog. The message handler cancels it on approval, failure or a
        /// pending transaction, and DoTransaction cancels it when the device cannot be opened or
        /// started.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Created by each public entry point before the wait starts, then updated by the
        /// pinpad-state handler while the dialog is open.
        /// </summary>
        private IMessagePopupDialogViewModel dialogViewModel;

        public ExternalPinPadService(
            ILogService logservice,
            IGlobalState globalState,
            IDialogService dialogService,
            ILocalizer localizer,
            EftProviderType providerType)
        {
            _logservice = logservice;
            _globalState = globalState;
            _dialogService = dialogService;
            _localizer = localizer;
            InitDevice(providerType);
        }

        public string ResultAttributeName => string.Empty;
        public int RequestResultCode { get; set; }

        public string PinPadServiceName { get; set; }

        public void ProcessPaymentResult(string response)
        {
            // Results reach this service through device events rather than a response string, so
            // this interface member is not supported.
            throw new System.NotSupportedException();
        }

        public async Task<EftPaymentResult> StartPaymentProcess(EftPaymentRequest request)
        {
            _eftPaymentRequest = request;

            // Without a device there is nothing to run, so a fresh error result with an empty
            // receipt list is returned and no dialog is shown.
            if (null == _eftDevice)
            {
                _paymentResult = new EftPaymentResult
                {
                    EftReceiptLinesToPrint = new List<PrintLineBase>()
                };
                _paymentResult.HasError = true;
                _paymentResult.ErrorMessage = "Payment device is not initialized!";
                return await Task.FromResult(_paymentResult);

            }

            dialogViewModel = new MessagePopupDialogViewModel(_localizer)
            {
                DialogTitle = _localizer.Translate("ProcessingCardPayment"),
                Message = _localizer.Translate("InProgressDot"),
                Icon = (FontIconEnum)0xE88B
            };
            // Only devices that report cancellation support get a cancel button. Pressing it asks
            // the device to cancel with no transaction identifier; the wait still ends only when a
            // device event or failure cancels the token.
            if (_eftDevice.DeviceInstance.CanCancelTranscation)
            {
                dialogViewModel.ShowButton = true;
                dialogViewModel.ButtonText = _localizer.Translate("Cancel");
                dialogViewModel.ButtonCommand = new Command(() => 
                {
                    _eftDevice.DeviceInstance.CancelTransaction(null);
                });
            }

            await StartTransactionWithDialog(request);

            // A transaction left pending on the terminal comes back with its identifier in the
            // result. If the user confirms, that transaction is cancelled and the same request
            // runs again, and the second attempt's result is returned. If the user declines, the
            // pending error result is returned unchanged.
            if (_paymentResult.HasError && _paymentResult.ErrorType == PaymentErrorType.PendingTransaction)
            {
                var confirmed = await _dialogService.Confirm(_localizer.Translate("ConfirmCancelPending"), _localizer.Translate("CancelPending"), "", "");
                if (confirmed)
                {
                    _eftDevice.DeviceInstance.CancelTransaction(_paymentResult.EftTransactionIdentifier);
                    await StartTransactionWithDialog(request);
                }
            }

            return await Task.FromResult(_paymentResult);
        }

        public async Task<EftPaymentResult> Reprint()
        {
            if (null == _eftDevice)
            {
                _paymentResult = new EftPaymentResult
                {
                    EftReceiptLinesToPrint = new List<PrintLineBase>()
                };
                _paymentResult.HasError = true;
                _paymentResult.ErrorMessage = "Payment device is not initialized!";
                return await Task.FromResult(_paymentResult);
            }

            dialogViewModel = new MessagePopupDialogViewModel(_localizer)
            {
                DialogTitle = _localizer.Translate("Processing"),
                Message = _localizer.Translate("InProgressDot"),
                Icon = (FontIconEnum)0xE88B
            };

            // The reprint uses the same dialog and event flow as a payment;
            // StartTransactionWithDialog maps the Reprint payment type to the reprint-last-ticket
            // command.
            await StartTransactionWithDialog(new EftPaymentRequest(EftPaymentType.Reprint));

            return await Task.FromResult(_paymentResult);
        }

        private async Task StartTransactionWithDialog(EftPaymentRequest request)
        {
            try
            {
                await _dialogService.WithProgress(async () =>
                {
                    // A new token source per attempt matters for the retry in StartPaymentProcess:
                    // the previous attempt's token is already cancelled and would otherwise end
                    // the new wait at once.
                    _cancellationTokenSource = new CancellationTokenSource();
                    _paymentResult = new EftPaymentResult
                    {
                        EftReceiptLinesToPrint = new List<PrintLineBase>()
                    };

                    // Reprint takes precedence over the amount. Otherwise a positive amount is a
                    // sale, and zero or a negative amount is a refund: 12.50 gives Sale, while
                    // -12.50 and 0 both give Refund.
                    var command = request.PaymentType == EftPaymentType.Reprint
                        ? EftCommands.ReprintLastTicket
                        : request.Amount > 0 ? EftCommands.Sale : EftCommands.Refund;
                    // DoTransaction only starts the command and returns; the outcome arrives later
                    // through device events, which is why the wait below follows.
                    DoTransaction(_eftDevice, command, request.Config, request.Amount, request.TicketNumber, _globalState.LoggedUser.Id);

                    // Keeps the progress dialog open by sleeping in 100 ms steps until the token
                    // is cancelled. If the token is already cancelled when StartNew is called, the
                    // task does not run and awaiting it throws TaskCanceledException.
                    await Task.Factory.StartNew(() =>
                    {
                        do
                        {
                            Thread.Sleep(100);
                        } while (!_cancellationTokenSource.Token.IsCancellationRequested);
                    }, _cancellationTokenSource.Token);
                }, dialogViewModel);
            }
            catch(System.Exception ex)
            {
                // Any exception escaping the dialog or the wait is logged and turned into a failed
                // result, replacing any earlier error message.
                _logservice.Exception<ExternalPinPadService>(ex, false, nameof(StartTransactionWithDialog), "Failed to start transaction!");
                _paymentResult.ErrorMessage = "Payment failed!";
                _paymentResult.HasError = true;
            }
        }

        private void InitDevice(EftProviderType eftProviderType)
        {
            // Each supported provider gets its own device implementation and a display name, which
            // DoTransaction later passes to OpenDevice.
            if (eftProviderType == EftProviderType.Worldline)
            {
                _eftDevice = new GuiDevice("Payplaza", new PayPlazaEftDevice());
            }
            else if (eftProviderType == EftProviderType.CCV)
            {
                _eftDevice = new GuiDevice("CCV", new EftDevices.EftDevice());
            }
            else if (eftProviderType == EftProviderType.Sepay)
            {
                _eftDevice = new GuiDevice("Sepay", new SepayEftDevice());
            }
            else if(eftProviderType == EftProviderType.Adyen)
            {
                _eftDevice = new GuiDevice("Adyen", new EftDevices.AdyenEftDevice.AdyenEftDevice());
            }
        }

        private void DoTransaction(GuiDevice device, EftCommands command, string config, decimal amount, int ticketId, int userId)
        {
            // Opening and event subscription happen only while IsOpened is false, so later
            // transactions reuse the open device and do not attach the same handlers twice.
            if (!device.IsOpened)
            {
                // The name is passed as both of the first two arguments together with the
                // request's config string. Any result other than Success marks the result failed
                // and cancels the token so the wait ends.
                if (PosDevice.DeviceError.Success != device.DeviceInstance.OpenDevice(device.Name, device.Name, config))
                {
                    _paymentResult.HasError = true;
                    _paymentResult.ErrorMessage = "Failed to initialize pinpad device!";
                    _cancellationTokenSource.Cancel();
                    return;
                }

                device.IsOpened = true;
                _logservice.Information<ExternalPinPadService>("Device " + device.Name + " opened", nameof(DoTransaction));

                device.DeviceInstance.EftDevicePinpadStateChangedEvent += new EftDevicePinpadStateChangedDelegate(Device_EftDevicePinpadStateChangedEvent);
                device.DeviceInstance.EftMessageEvent += new EftDeviceMessageHandler(Device_EftMessageEvent);
                device.DeviceInstance.EftPrintEvent += new EftDevicePrintHandler(Device_EftPrintEvent);
                PosDevice.DeviceLogEvent += PosDeviceLogEvent;
            }

            // The identifier joins the device id, the ticket number and the local time: device
            // POS1, ticket 42 at 14:05:09 gives POS1_42_140509.
            var transactionIdentifier = $"{_globalState.DeviceId}_{ticketId.ToString()}_{ System.DateTime.Now.ToString("HHmmss")}";
            _paymentResult.EftTransactionIdentifier = transactionIdentifier;

            // The amount is converted to double for the device call. A start failure marks the
            // result failed with no specific error type and cancels the token.
            if (EftResults.Success != device.DeviceInstance.StartTransaction(command, (double)amount, userId, ticketId, transactionIdentifier))
            {
                _paymentResult.HasError = true;
                _paymentResult.ErrorMessage = "transaction failed";
                _paymentResult.ErrorType = PaymentErrorType.NotSet;
                _cancellationTokenSource.Cancel();
                return;
            }
        }

        private void Device_EftPrintEvent(object sender, string Data, bool PrintDouble)
        {
            _logservice.Debug<ExternalPinPadService>($"{System.DateTime.Now:yyyy/MM/dd hh:mm:ss} {Data}", nameof(Device_EftPrintEvent));
            // Receipt text arrives as pipe-separated lines, and each piece becomes one centred
            // line: "A|B" adds two lines, then four blank lines follow as a gap.
            var lineTexts = Data.Split('|');
            foreach (var lineText in lineTexts)
            {
                _paymentResult.EftReceiptLinesToPrint.Add(new PrintLineText { Center = new PrintObject { Text = lineText ?? "" } });
            }
            _paymentResult.EftReceiptLinesToPrint.Add(new PrintLineEmpty { Count = 4 });
        }

        private void Device_EftMessageEvent(object sender, EftMessagesEnum msg, string Data1, string Data2)
        {
            try
            {
                _logservice.Information<ExternalPinPadService>($"{msg}, {Data1}, {Data2}", nameof(Device_EftMessageEvent));

                // Approval clears the error flag, copies the card and terminal details from the
                // device and ends the wait.
                if (msg == EftMessagesEnum.TransactionApproved)
                {
                    _paymentResult.HasError = false;
                    (_paymentResult.CardName, _paymentResult.CardBrand, _paymentResult.TerminalID) = (_eftDevice.DeviceInstance.LastCardName, _eftDevice.DeviceInstance.LastCardName, _eftDevice.DeviceInstance.TerminalId);
                    _cancellationTokenSource.Cancel();
                }
                else if (msg == EftMessagesEnum.TransactionFailed)
                {
                    // Failure appends Data1 directly to the error text and ends the wait.
                    _paymentResult.HasError = true;
                    _paymentResult.ErrorMessage = "Transaction failed!" + Data1;
                    _cancellationTokenSource.Cancel();
                }
                else if (msg == EftMessagesEnum.PendingTransaction)
                {
                    // A pending transaction keeps Data1 as its identifier, which
                    // StartPaymentProcess passes to CancelTransaction if the user agrees. Any
                    // other message is only logged and the wait continues.
                    _paymentResult.HasError = true;
                    _paymentResult.EftTransactionIdentifier = Data1;
                    _paymentResult.ErrorType = PaymentErrorType.PendingTransaction;
                    _cancellationTokenSource.Cancel();
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged here instead of being thrown back into the device code
                // that raised the event.
                _logservice.Exception<ExternalPinPadService>(ex, false, nameof(Device_EftMessageEvent),"");
            }
        }

        private void Device_EftDevicePinpadStateChangedEvent(PinpadStates pinpadState, string message, bool allowCancel)
        {
            try
            {
                _logservice.Information<ExternalPinPadService>("New pinpad state " + pinpadState.ToString(), nameof(Device_EftDevicePinpadStateChangedEvent));
                // The terminal's message replaces the dialog text, and its allowCancel flag shows
                // or hides the button.
                dialogViewModel.Message = message;
                dialogViewModel.ShowButton = allowCancel;
            }
            catch (System.Exception ex)
            {
                _logservice.Exception<ExternalPinPadService>(ex, false, nameof(Device_EftDevicePinpadStateChangedEvent), "");
            }
        }

        private void PosDeviceLogEvent(string msg)
        {
            // Tags each device log line with the current request's SaleGuid, or null before any
            // payment request has been made.
            _logservice.Information<ExternalPinPadService>(msg, nameof(PosDeviceLogEvent), ("SaleGuid",_eftPaymentRequest?.SaleGuid.ToString()));
        }
    }

    /// <summary>
    /// Pairs a device implementation with its display name and an opened flag. The flag lets
    /// DoTransaction open the device and subscribe to it only once, and ToString returns the name.
    /// </summary>
    public class GuiDevice
    {
        public string Name { get; set; }
        public EftDeviceBase DeviceInstance { get; set; }

        public bool IsOpened { get; set; }

        public GuiDevice(string name, EftDeviceBase device)
        {
            Name = name;
            DeviceInstance = device;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
