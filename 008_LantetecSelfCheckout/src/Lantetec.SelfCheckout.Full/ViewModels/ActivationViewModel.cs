/*
 * Drives device activation for the self-checkout. The register command checks the entered code and
 * applies the settings of the environment that code maps to. It then registers the device through
 * the sync web API. On success it opens the local SQLite store, fills global state, and sets up
 * the pin pads and the BOS HTTP client before running a full synchronization. SynchronizeAsync
 * returns a task that completes once the state-change handler sees synchronization end. At that
 * point the handler either logs in the default user and opens the idle or sale screen, or clears
 * state, informs the user and ends the process.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Base;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class ActivationViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IGlobalState _globalState;
        private readonly IRepository<User> _userRepository;
        private readonly IDialogService _dialogService;
        private readonly IPosTicketRecordsDatabaseService _posTicketRecordsDatabaseService;
        private readonly SyncService _syncService;
        private readonly BackgroundJobs _backgroundJobs;
        /// <summary>
        /// Last registration response; it supplies the database password and the data used to fill
        /// global state.
        /// </summary>
        private IRegisterDeviceResult _result;
        /// <summary>
        /// Completed by the synchronization handler when synchronizing ends, and replaced with a
        /// new one on every SynchronizeAsync call.
        /// </summary>
        private TaskCompletionSource<bool> _sync;
        private string _code;
        private string _message;
        
        public string Version { get; }

        public ActivationViewModel(
            IAppInfo appInfo,
            INavigationService navigationService,
            ILocalizer localizer,
            IGlobalState globalState,
            ISyncWebApi syncWebApi,
            IGlobalStateConfig globalStateConfig,
            IRepository<User> userRepository,
            IPinPadFactory pinPadFactory,
            BosApiService bosApiService,
            ILogService logService,
            IDialogService dialogService,
            IPosTicketRecordsDatabaseService posTicketRecordsDatabaseService,
            CommandFactory commandFactory,
            SyncService syncService,
            BackgroundJobs backgroundJobs
        )
        {
            Version = appInfo.GetVersion();
            // The device id is read once here and sent with every registration attempt made by
            // this command.
            var deviceId = appInfo.GetDeviceId();

            RegisterCommand = commandFactory
                .CreateCommand<ViewModelBase>("Register", async () =>
                    {
                        // A null or empty code does nothing: busy stays off and the message is
                        // unchanged.
                        if (string.IsNullOrEmpty(Code))
                        {
                            return;
                        }

                        IsBusy = true;

                        var activationCode = new ActivationCode(Code);
                        var environment = activationCode.GetEnvironment();
                    
                        // A null environment means the code did not map to a known environment, so
                        // nothing is sent to the server and a translated error is shown instead.
                        if (environment != null)
                        {
                            // Runs before registering, so the environment's values replace the
                            // defaults in global state ahead of the web call and the later fill.
                            globalState.ReplaceDefaultValuesFromEnvironmentConfig(globalStateConfig, environment);
                            
                            var registerResponse = await syncWebApi.RegisterSelfCheckout(new RegisterDeviceRequest
                            {
                                Code = Code,
                                DeviceId = deviceId
                            }).ConfigureAwait(false);

                            _result = registerResponse;

                            // On failure the server's error text is shown, and none of the local
                            // initialization below runs.
                            if (!_result.Success)
                            {
                                IsBusy = false;
                                Message = _result.ErrorMessage;

                                return;
                            }

                            // The local ticket database is opened with the password from the
                            // registration result, before global state is filled from that same
                            // result.
                            _posTicketRecordsDatabaseService.InitializeSqlite(_result.MobileDbPassword);
                        
                            await globalState.FillGlobalStateAsync(_result);
                            
                            //After filling up GlobalState we initialize PinPads
                            pinPadFactory.Init(logService, globalState, dialogService, localizer);
                            // Both BOS calls read the global state filled above, so they must come
                            // after FillGlobalStateAsync.
                            bosApiService.InitializeHttpClient(globalState);
                            await bosApiService.SetupHeadersAsync(globalState);
                            // Waits until the sync handler completes the task, which happens after
                            // navigation is queued; only then is busy cleared.
                            await SynchronizeAsync();

                            IsBusy = false;
                        }
                        else
                        {
                            IsBusy = false;
                            Message = localizer.Translate("InvalidActivationCode");
                        }
                    }
                );

            _navigationService = navigationService;
            _globalState = globalState;
            _userRepository = userRepository;
            _dialogService = dialogService;
            _posTicketRecordsDatabaseService = posTicketRecordsDatabaseService;
            _syncService = syncService;
            _backgroundJobs = backgroundJobs;
        }

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public bool IsSynchronizing => _globalState.Synchronizing;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }


        public ICommand RegisterCommand { get; }

        public Task SynchronizeAsync()
        {
            _sync = new TaskCompletionSource<bool>();
            // Subscribed before Sync starts, so state changes raised once synchronization begins
            // reach the handler.
            _globalState.SynchronizationStateChanged += GlobalState_SynchronizationStateChanged;

            _backgroundJobs.Initialize();
            _syncService.Sync();

            return _sync.Task;
        }

        private async void GlobalState_SynchronizationStateChanged(object sender, SyncProgress progress)
        {
            // Each state change refreshes bindings on IsSynchronizing, which reads the live global
            // flag.
            RaisePropertyChanged("IsSynchronizing");

            if (!IsSynchronizing)
            {
                // Unsubscribes once synchronization ends, so later synchronizations do not run
                // this navigation again.
                _globalState.SynchronizationStateChanged -= GlobalState_SynchronizationStateChanged;

                if (_globalState.DefaultUserId.HasValue)
                {
                    // The default user becomes the logged-in user before any screen is opened.
                    _globalState.LoggedUser = _userRepository.Find(_globalState.DefaultUserId.Value);

                    // Navigation is marshalled to the UI thread. Airport mode starts at the idle
                    // flight screen; otherwise the app goes straight to the sale screen.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (_globalState.IsAirportMode)
                        {
                            await _navigationService.NavigateAsync<IdleViewModel>();
                            return;
                        }

                        await _navigationService.NavigateAsync<SaleViewModel>();
                    });
                }
                else
                {
                    // Without a default user the device cannot continue, so state is cleared, the
                    // user is informed and the process is killed.
                    await _globalState.ClearGlobalState();

                    await _dialogService.MessageTranslated("NoDefaultUser", "Information");

                    Process.GetCurrentProcess().Kill();
                }

                // Once Kill ends the process this line is not reached on that path, so the task
                // completes here on the default-user path.
                _sync.TrySetResult(true);
            }
        }
    }
}
