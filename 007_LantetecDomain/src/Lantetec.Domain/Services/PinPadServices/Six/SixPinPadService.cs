/*
 * Runs a card payment on a network pin pad through the TimApi Terminal and turns the terminal's
 * separate events into one awaited result. StartPaymentProcess parses the request's config, shows
 * a cancellable progress dialog, and creates the terminal on first use with three event handlers
 * attached. A finished connect triggers Terminal_ConnectCompleted, which starts a purchase or
 * credit, while status events rewrite the dialog text. Terminal_TransactionCompleted builds the
 * result with receipt lines and completes the shared TaskCompletionSource that the dialog was
 * awaiting. After each attempt that passes config validation the terminal is disconnected but kept
 * for reuse until Dispose.
 */
using Alvono.Base.PrintObjects;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Newtonsoft.Json;
using SIX.TimApi;
using SIX.TimApi.Constants;
using Xamarin.Forms;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using System;
using Alvono.Base.Extensions;
using System.Threading.Tasks;

namespace Lantetec.Domain.Services.PinPadServices.Six
{
    public class SixPinPadService : IPinPadService, IDisposable
    {
        /// <summary>
        /// Created lazily by the first payment and then reused, so the address, terminal id and
        /// port of the request that created it stay in effect for later calls; its handlers are
        /// attached only at creation.
        /// </summary>
        private Terminal _terminal;
        /// <summary>
        /// Replaced on every payment; the status handler writes the pin pad's display text into it
        /// while the dialog is shown.
        /// </summary>
        private IMessagePopupDialogViewModel _dialogViewModel;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly ILogService _logService;
        private readonly IGlobalState _globalState;
        /// <summary>
        /// A new instance per payment, completed by the connect or transaction handlers with
        /// TrySetResult, so the first completion wins and any later one is ignored.
        /// </summary>
        private TaskCompletionSource<EftPaymentResult> _taskCompletionSource;
        /// <summary>
        /// Kept in a field because the event handlers receive no request argument but need its
        /// amount, payment type, currency and sale guid.
        /// </summary>
        private EftPaymentRequest _paymentRequest;

        public int RequestResultCode { get; set; }
        public string PinPadServiceName { get; set; }
        public string ResultAttributeName => "";

        public SixPinPadService(ILocalizer localizer, IDialogService dialogService, ILogService logService,
            IGlobalState globalState)
        {
            _localizer = localizer;
            _dialogService = dialogService;
            _logService = logService;
            _globalState = globalState;
        }

        public void ProcessPaymentResult(string response)
        {
            throw new NotImplementedException();
        }

        public Task<EftPaymentResult> Reprint()
        {
            throw new NotImplementedException();
        }

        public async Task<EftPaymentResult> StartPaymentProcess(EftPaymentRequest request)
        {
            // The config must split into exactly three '|' parts, so "x|y|z" passes, while "x|y"
            // or "x|y|z|w" returns an error result without touching the dialog or the terminal.
            if (String.IsNullOrEmpty(request.Config) || request.Config.Split('|').Length != 3)
            {
                return new EftPaymentResult { EftReceiptLinesToPrint = new System.Collections.Generic.List<PrintLineBase>(), HasError = true, ErrorMessage = "Invalid configuration" };
            }

            _paymentRequest = request;
            _logService.Debug<SixPinPadService>($"Starting payment request with config {request.Config}", nameof(StartPaymentProcess), ("SaleGuid", request?.SaleGuid.ToString()));
            // Part order is address, terminal id, port.
            string[] configSplit = request.Config.Split('|');
            string ipAddress = configSplit[0];
            string tid = configSplit[1];
            string port = configSplit[2];

            // The Cancel button asks the terminal to cancel; the status handler hides it once the
            // terminal reports its first status.
            _dialogViewModel = new MessagePopupDialogViewModel(_localizer)
            {
                DialogTitle = _localizer.Translate("ProcessingCardPayment"),
                Message = _localizer.Translate("InProgressDot"),
                Icon = Alvono.Base.Base.Enums.FontIconEnum.Clock,
                ShowButton = true,
                ButtonText = _localizer.Translate("Cancel"),
                ButtonCommand = new Command(() => { _terminal.Cancel(); })
            };

            // Created before ProcessPayment runs so that every handler raised during this attempt
            // completes this attempt's task.
            _taskCompletionSource = new TaskCompletionSource<EftPaymentResult>();
            // Handed to WithProgress; it returns the pending task right after starting the
            // connect, and the handlers supply the real result later.
            Task<EftPaymentResult> ProcessPayment()
            {
                if (_terminal == null)
                {
                    // int.Parse throws on a non-numeric port part, before any terminal is created
                    // or connected.
                    var setting = new TerminalSettings()
                    {
                        TerminalId = tid,
                        ConnectionIPString = ipAddress,
                        ConnectionIPPort = int.Parse(port),
                        ConnectionMode = ConnectionMode.OnFixIp
                    };

                    this._terminal = new Terminal(setting);
                    this._terminal.PosId = _globalState.DeviceId.ToString();
                    this._terminal.TransactionCompleted += Terminal_TransactionCompleted;
                    this._terminal.TerminalStatusChanged += Terminal_TerminalStatusChanged;
                    this._terminal.ConnectCompleted += Terminal_ConnectCompleted;
                }

                // Returns without waiting; the outcome arrives through ConnectCompleted, which
                // then drives the transaction.
                _terminal.ConnectAsync();
                return _taskCompletionSource.Task;
            }

            // Only returned when the awaited payment throws; otherwise the handler-built result is
            // returned from inside the try.
            var result = new EftPaymentResult { EftReceiptLinesToPrint = new System.Collections.Generic.List<PrintLineBase>() };
            try
            {
                return await _dialogService.WithProgress(ProcessPayment, _dialogViewModel);
            }
            catch (Exception e)
            {
                _logService.Exception<SixPinPadService>(e, true, nameof(StartPaymentProcess), "Payment failed", ("SaleGuid", request?.SaleGuid.ToString()));
                result.ErrorMessage = $"Payment failed!";
                result.HasError = true;
            }
            finally
            {
                // Runs on success and on failure, leaving the terminal object in place for the
                // next payment.
                _terminal?.Disconnect();
            }

            return result;
        }

        private void Terminal_ConnectCompleted(object sender, TimException timException)
        {
            // A null exception means the connection succeeded and the transaction may start.
            if (timException == null)
            {
                TransactionType? transactionType;
                // Only Sale is handled: a positive amount becomes Purchase, zero or negative
                // becomes Credit, and any other payment type throws NotSupportedException.
                switch (_paymentRequest.PaymentType)
                {
                    case EftPaymentType.Sale:
                        transactionType = _paymentRequest.Amount > 0 ? TransactionType.Purchase : TransactionType.Credit;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                try
                {
                    // Purchase clears TransactionData before starting; a credit keeps whatever is
                    // already set on the terminal.
                    if (transactionType == TransactionType.Purchase)
                        _terminal.TransactionData = null;
                    // Math.Abs makes a refund of -12.50 go out as a Credit of 12.50, since the
                    // transaction type already carries the direction.
                    _terminal.TransactionAsync(transactionType.Value, new Amount(Math.Abs(_paymentRequest.Amount), _paymentRequest.CurrencyISOCode));
                }
                catch (Exception timException2)
                {
                    _logService.Exception<SixPinPadService>(timException2, true, nameof(Terminal_ConnectCompleted), "Payment failed", ("SaleGuid", _paymentRequest?.SaleGuid.ToString()));
                    // A failure while starting the transaction completes the task at once with the
                    // exception message, so the dialog stops waiting.
                    _taskCompletionSource.TrySetResult(new EftPaymentResult { HasError = true, ErrorMessage = timException2.Message });
                }
            }
            else
            {
                _logService.Exception<SixPinPadService>(timException, true, nameof(Terminal_ConnectCompleted), "Payment failed", ("SaleGuid", _paymentRequest?.SaleGuid.ToString()));
                // A failed connect ends the payment here with the terminal's error text; no
                // transaction is attempted.
                _taskCompletionSource.TrySetResult(new EftPaymentResult { HasError = true, ErrorMessage = timException.ErrorMessage });
            }
        }

        private void Terminal_TerminalStatusChanged(object sender, TerminalStatus status)
        {
            try
            {
                _logService.Information<SixPinPadService>($"New pinpad state {status.TransactionStatus}",
                    nameof(Terminal_TerminalStatusChanged));

                // The display lines are joined with single spaces, so ["Insert", "card"] shows
                // "Insert card"; the Cancel button is hidden from then on.
                _dialogViewModel.Message = String.Join(" ", status.DisplayContent);
                _dialogViewModel.ShowButton = false;
            }
            catch (Exception ex)
            {
                // Errors while updating the dialog are logged and swallowed, so they never leave
                // the status handler.
                _logService.Exception<SixPinPadService>(ex, false, nameof(Terminal_TerminalStatusChanged));
            }
        }

        private void Terminal_TransactionCompleted(
            object sender,
            Terminal.TransactionCompletedEventArgs transactionCompletedEventArgs)
        {
            EftPaymentResult paymentResult = new EftPaymentResult
            {
                EftReceiptLinesToPrint = new System.Collections.Generic.List<PrintLineBase>()
            };

            // A null TimError marks success; otherwise the else branch builds an error result.
            if (transactionCompletedEventArgs.TimError == null)
            {
                _logService.Information<SixPinPadService>("Transaction completed; transactionreference:" +
                                        transactionCompletedEventArgs.TransactionResponse.TransactionInformation
                                            .TransSeq, nameof(Terminal_TransactionCompleted));

                paymentResult.CardBrand = transactionCompletedEventArgs.TransactionResponse?.CardData?.BrandName;
                paymentResult.CardName = transactionCompletedEventArgs.TransactionResponse?.CardData?.BrandName;
                // Tells the caller whether the transaction needs a signature, as reported by the
                // transaction information.
                paymentResult.EftSignatureRequired = transactionCompletedEventArgs.TransactionResponse.TransactionInformation.NeedsSignature();
                paymentResult.EftTransactionIdentifier = transactionCompletedEventArgs.TransactionResponse?.TransactionInformation?.TransSeq;
                paymentResult.ErrorMessage = "";
                paymentResult.HasError = false;
                paymentResult.Pan = transactionCompletedEventArgs.TransactionResponse.CardData?.CardNumberPrintable;
                // The full transaction response is stored as JSON alongside the extracted fields.
                paymentResult.PaymentResult = JsonConvert.SerializeObject(transactionCompletedEventArgs.TransactionResponse);
                paymentResult.TerminalID = _terminal.TerminalId;

                // Each '\n'-separated receipt line becomes one left-aligned text line, so "A\nB"
                // adds two text lines followed by four empty lines; an empty or null receipt adds
                // nothing.
                var cardholderReceipt = string.IsNullOrEmpty(transactionCompletedEventArgs.TransactionResponse.PrintData.CardholderReceipt)
                    ? new string[0]
                    : transactionCompletedEventArgs.TransactionResponse.PrintData.CardholderReceipt.Split('\n');
                if (cardholderReceipt.Length > 0)
                {
                    cardholderReceipt.ForEach(x =>
                    {
                        paymentResult.EftReceiptLinesToPrint.Add(new PrintLineText
                        {
                            Left = new PrintObject
                            {
                                Text = x
                            }
                        });
                    });
                    paymentResult.EftReceiptLinesToPrint.Add(new PrintLineEmpty(4));
                }

                // The merchant receipt is appended after the cardholder receipt, in the same way
                // and with the same four-line gap.
                var merchantReceipt = string.IsNullOrEmpty(transactionCompletedEventArgs.TransactionResponse.PrintData.MerchantReceipt)
                    ? new string[0]
                    : transactionCompletedEventArgs.TransactionResponse.PrintData.MerchantReceipt.Split('\n');
                if (merchantReceipt.Length > 0)
                {
                    merchantReceipt.ForEach(x =>
                    {
                        paymentResult.EftReceiptLinesToPrint.Add(new PrintLineText
                        {
                            Left = new PrintObject
                            {
                                Text = x
                            }
                        });
                    });
                    paymentResult.EftReceiptLinesToPrint.Add(new PrintLineEmpty(4));
                }
            }
            else
            {
                // On failure each card and transaction field falls back to "" when the response or
                // its parts are missing, and the whole event args object, not just the response,
                // is serialized.
                _logService.Information<SixPinPadService>("Transaction failed; message:" + transactionCompletedEventArgs.TimError.Message, nameof(Terminal_TransactionCompleted));

                paymentResult.CardBrand = transactionCompletedEventArgs.TransactionResponse?.CardData?.BrandName ?? "";
                paymentResult.CardName = transactionCompletedEventArgs.TransactionResponse?.CardData?.BrandName ?? "";
                paymentResult.EftTransactionIdentifier = transactionCompletedEventArgs.TransactionResponse?.TransactionInformation?.TransSeq ?? "";
                paymentResult.ErrorMessage = transactionCompletedEventArgs.TimError.Message;
                paymentResult.HasError = true;
                paymentResult.Pan = transactionCompletedEventArgs.TransactionResponse?.CardData?.CardNumberPrintable ?? "";
                paymentResult.PaymentResult = JsonConvert.SerializeObject(transactionCompletedEventArgs);
                paymentResult.TerminalID = _terminal.TerminalId;
            }

            // TrySetResult ignores this call if a connect-stage error already completed the task.
            _taskCompletionSource.TrySetResult(paymentResult);
        }

        public void Dispose()
        {
            // Only a terminal created by an earlier payment is released; otherwise Dispose does
            // nothing.
            if (_terminal != null)
            {
                _terminal.Dispose();
            }
        }
    }
}
