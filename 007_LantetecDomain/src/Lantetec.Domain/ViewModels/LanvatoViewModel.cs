/*
 * A modal dialog model that gets a card reader ready and then shows an order page. InitializeAsync
 * loads ChessOvcSettings and builds a LanvatoApiService from them and the storage service. If the
 * settings are invalid, it shows a message and closes with false. If no cookie is stored, it asks
 * for a card and loops reader activation. It closes if the cookie is still missing afterwards.
 * Otherwise ShowOrder restarts the session and publishes the order address through OrderUrl.
 */
namespace Lantetec.Domain.ViewModels {
    using RenbeTix.Api.Request;
    using RenbeTix.Api.Response;
    using Alvono.Forms.ViewModels.Modal;
    using Swan.Logging;
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Lantetec.Domain;
    using Lantetec.Domain.Interfaces;
    using Alvono.Forms.Interfaces;
    using Alvono.Forms.Localization;
    using Lantetec.Domain.Services.Lanvato.Api;

    public class LanvatoViewModel : InputDialogViewModel<object>
    {
        private readonly ILogService _logService;

        private readonly IDialogService _dialogService;

        private readonly IStorageService _storageService;

        /// <summary>
        /// Created in InitializeAsync together with _configuration, so ActivateReaderAsync and
        /// StartSessionAsync depend on InitializeAsync having run first.
        /// </summary>
        private LanvatoApiService _lanvatoApiService;

        private ChessOvcSettings _configuration;

        private string _orderUrl;

        public LanvatoViewModel(
            ILocalizer localizer, 
            ILogService logService,
            IDialogService dialogService,
            IStorageService storageService)
            : base(localizer)
        {
            _logService = logService;

            _dialogService = dialogService;

            _storageService = storageService;
        }

        public string OrderUrl
        {
            get => _orderUrl;
            set
            {
                // An ordinal comparison means an identical string raises no PropertyChanged, so
                // bound views are not refreshed needlessly.
                if (string.Equals(_orderUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _orderUrl = value;

                RaisePropertyChanged();
            }
        }

        public override async Task InitializeAsync()
        {
            _configuration = ChessOvcSettings.Load();

            // The service is built before the validity check, so it exists even on the path that
            // closes the dialog.
            _lanvatoApiService = new LanvatoApiService(_storageService, _configuration);            

            if (!_configuration.IsValid)
            {
                _logService.Warning<LanvatoViewModel>("Arrvia parameters not set, plugin not started");

                await _dialogService.Message("Missing parameters", "", "");

                Close(false);
                return;
            }

            if (!_lanvatoApiService.HasCoockieSet())
            {
                _logService.Warning<LanvatoViewModel>("Cookie set is missing. Activate reader.");

                await _dialogService.Confirm("Place card on reader and press ok.", "", "", "");

                await ActivateAsync();

                // The cookie is checked again because ActivateAsync also returns when the user
                // cancels, which leaves no cookie.
                if (!_lanvatoApiService.HasCoockieSet())
                {
                    Close(false);
                    return;
                }

                await ShowOrder();
            }
            else
            {
                await ShowOrder();
            }
        }

        /// <summary>
        /// Repeats activation until a response is authenticated or reports
        /// REQUEST_CANCELLED_BY_USER. Any other error, including READER_ERROR, is logged and
        /// retried after one second, with no limit on attempts.
        /// </summary>
        private async Task ActivateAsync()
        {
            var status = false;

            while (!status)
            {
                _logService.Debug<LanvatoViewModel>("Trying activate reader.");

                var response = await ActivateReaderAsync();

                if (response.Authenticated)
                {
                    _logService.Debug<LanvatoViewModel>("Reader is ready.");

                    // Waits two seconds after a successful activation before control returns to
                    // InitializeAsync.
                    await Task.Delay(2000);

                    break;
                }

                if (response.Error?.ErrorNumber == ErrorCode.READER_ERROR)
                {
                    _logService.Debug<LanvatoViewModel>("Reader activation failed with error: " + response.Error?.ErrorNumber);

                }
                else if (response.Error?.ErrorNumber == ErrorCode.REQUEST_CANCELLED_BY_USER)
                {
                    _logService.Debug<LanvatoViewModel>("Reader activation cancelled: " + response.Error?.ErrorNumber);
                    break;                
                }
                else
                {
                    _logService.Debug<LanvatoViewModel>("Reader activation failed with error: " + response.Error?.ErrorNumber);
                }

                await Task.Delay(1000); 
            }
        }

        public async Task<ActivateResponse> ActivateReaderAsync()
        {
            // Every activation sends the same three identifiers, taken unchanged from the loaded
            // settings.
            return await _lanvatoApiService.ActivateAsync(new ActivateRequest()
            {
                CashRegisterId = _configuration.CashRegisterId,
                MerchantCode = _configuration.MerchantCode,
                ReaderSerialNumber = _configuration.ReaderSerialNumber,
            });
        }

        /// <summary>
        /// Closes any current session before starting a new one. Errors from either call are only
        /// logged and do not stop the sequence, and a null response is tolerated through the
        /// null-conditional checks.
        /// </summary>
        public async Task StartSessionAsync()
        {
            var closeSessionResponse = await _lanvatoApiService.CloseSessionAsync();

            if (closeSessionResponse?.Error != null)
            {
                _logService.Debug<LanvatoViewModel>($"CloseSession failed with error: {closeSessionResponse.Error.ErrorNumber}");
            }

            var startSessionResponse = await _lanvatoApiService.StartSessionAsync();

            if (startSessionResponse?.Error != null)
            {
                _logService.Debug<LanvatoViewModel>($"StartSession failed with error: {startSessionResponse.Error.ErrorNumber}");
            }            
        }

        private async Task ShowOrder()
        {
            await StartSessionAsync();

            // The order address is read only after the session restart has finished, whatever
            // errors were logged on the way.
            OrderUrl = _lanvatoApiService.GetOrderUrl();
        }
    }
}
