/*
 * Starts the self-checkout app and decides where it opens. The constructor resolves and starts
 * logging, then shows a synchronization page bound to a SyncViewModel. OnStart requests storage
 * permissions, resolves services from DependencyBuilder.Current and registers two action handlers.
 * A registered device applies its environment config, initializes its services, starts background
 * jobs and navigates home. An unregistered device with a backup registration fills global state
 * from it and runs activation sync through the sync view model; otherwise it is marked as first
 * run and sent to activation.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Alvono.Forms.Interfaces;

using SimpleInjector;

using Lantetec.SelfCheckout.ViewModels;
using Lantetec.Domain.Services;
using Lantetec.Domain.Sync;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Extensions;
using Alvono.Forms.Views;
using Alvono.Forms.Extensions;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Services.SaleServices;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels;
using Alvono.Forms.ActionHandlers;

namespace Lantetec.SelfCheckout
{
    public partial class App : Application
    {   
        /// <summary>
        /// Created in the constructor, so it is available to the LogService property before OnStart
        /// runs.
        /// </summary>
        private ILogService _logService;
        /// <summary>
        /// Binding context of the first page; OnStart later runs the backup activation through it
        /// so progress appears on that page.
        /// </summary>
        private SyncViewModel _syncViewModel;
        /// <summary>
        /// Resolved in OnStart, not in the constructor, so it is null until OnStart reaches that
        /// line.
        /// </summary>
        private IGlobalState _globalState;

        private INavigationService _navigationService;

        /// <summary>
        /// Backup registration from the activation service; null means no backup exists and the
        /// device goes to activation.
        /// </summary>
        private RegisterDeviceResult _registration;

        public App()
        {
            InitializeComponent();
                       
            _logService = DependencyBuilder.Current.Resolve<ILogService>();
            // Each construction initializes logging with a newly generated GUID string.
            _logService.Initialize(Guid.NewGuid().ToString());
            _logService.DetailedLoggingEnabled(true);

            _syncViewModel = new SyncViewModel(_logService);
            // The synchronization page is the starting screen; OnStart replaces it by navigating
            // home or to activation, or keeps it during backup activation.
            MainPage  = new SynchronizationPage{ BindingContext = _syncViewModel };
        }

        public ILogService LogService
        {
            get { return _logService; }
        }

        protected async override void OnStart()
        {
            // Permissions are requested before any service is resolved or the local database is
            // opened.
            await RequestPermissionsAsync();
            
            ImageResourceExtension.Init(typeof(App).Assembly);
            _globalState = DependencyBuilder.Current.Resolve<IGlobalState>();
            _navigationService = DependencyBuilder.Current.Resolve<INavigationService>();
            BackgroundJobs backgroundJobs = DependencyBuilder.Current.Resolve<BackgroundJobs>();
            SyncService syncService = DependencyBuilder.Current.Resolve<SyncService>();
            BosApiService bosApiService = DependencyBuilder.Current.Resolve<BosApiService>();

            IPinPadFactory pinPadFactory = DependencyBuilder.Current.Resolve<IPinPadFactory>();

            ILocalizer localizer = DependencyBuilder.Current.Resolve<ILocalizer>();
            IDialogService dialogService = DependencyBuilder.Current.Resolve<IDialogService>();

            IPosTicketRecordsDatabaseService posTicketRecordsDatabaseService = DependencyBuilder.Current.Resolve<IPosTicketRecordsDatabaseService>();

            IActionHandlerManager actionHandlerManager = DependencyBuilder.Current.Resolve<IActionHandlerManager>();
            actionHandlerManager.Register(DependencyBuilder.Current.Resolve<StoreAndPrintActionHandler>());
            actionHandlerManager.Register(DependencyBuilder.Current.Resolve<DeviceInfoActionHandler>());

            IGlobalStateConfig globalStateConfig = DependencyBuilder.Current.Resolve<IGlobalStateConfig>();

            // if the device is already configured
            if (await _globalState.CheckIsRegistered())
            {
                // Read before Init because Init opens the SQLite database with this password.
                var mobilePassword = await _globalState.GetPosticketDatabasePassword();            
                // Environment config is applied before Init, so the API service and pin pad
                // factory receive the updated global state.
                GlobalStateExtensions.ReplaceDefaultValuesFromEnvironmentConfig(_globalState, globalStateConfig, _globalState.Environment);
                await Init(bosApiService, pinPadFactory, localizer, dialogService, posTicketRecordsDatabaseService, mobilePassword);
                
                // Background jobs are started only on this registered path, after the services are
                // initialized.
                backgroundJobs.Initialize();

                await _navigationService.NavigateHome(_globalState);
            }
            // if the device is not configured
            else
            {
                IActivationService activationService = DependencyBuilder.Current.Resolve<IActivationService>();
                _registration = activationService.GetRegistration();

                //Just in case, try activation with local backup registration
                if (_registration != null)
                {
                    await _syncViewModel.RunSynchronization(async () =>
                    {
                        await _globalState.FillGlobalStateAsync(_registration);
                        // Uses the environment from the backup registration, which
                        // FillGlobalStateAsync has just copied in.
                        GlobalStateExtensions.ReplaceDefaultValuesFromEnvironmentConfig(_globalState, globalStateConfig, _registration.Environment);
                        // Here the database password comes from the backup registration, not from
                        // global state.
                        await Init(bosApiService, pinPadFactory, localizer, dialogService, posTicketRecordsDatabaseService, _registration.MobileDbPassword);

                        var activationViewModel = DependencyBuilder.Current.Resolve<ActivationViewModel>();
                        await activationViewModel.SynchronizeAsync();
                    });
                }
                else
                {
                    // Set before navigation so the activation screen can see the flag.
                    _globalState.FirstRun = true;
                    await _navigationService.NavigateAsync<ActivationViewModel>();
                }
            }          
        }

        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
            
        }

        private async Task RequestPermissionsAsync()
        {   
            var storageWriteStatus = await Permissions.RequestAsync<Permissions.StorageWrite>(); 

            // The read request is made here, after the write request. If either is not granted,
            // both are requested once more and those second results are ignored.
            if (await Permissions.RequestAsync<Permissions.StorageRead>() != PermissionStatus.Granted || storageWriteStatus != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.StorageWrite>();
                await Permissions.RequestAsync<Permissions.StorageRead>();
            }            
        }

        private async Task Init(BosApiService bosApiService, IPinPadFactory pinPadFactory, ILocalizer localizer, IDialogService dialogService, IPosTicketRecordsDatabaseService posTicketRecordsDatabaseService, string mobilePassword)
        {
            // Order matters: the database is opened first, the HTTP client is created before its
            // headers are set, and the pin pad factory is initialized last.
            posTicketRecordsDatabaseService.InitializeSqlite(mobilePassword);
            bosApiService.InitializeHttpClient(_globalState);
            await bosApiService.SetupHeadersAsync(_globalState);
            pinPadFactory.Init(_logService, _globalState, dialogService, localizer);
        }
    }
}
