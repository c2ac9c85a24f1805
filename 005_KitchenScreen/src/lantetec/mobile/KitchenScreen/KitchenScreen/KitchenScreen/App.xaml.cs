/*
 * Starts the kitchen screen app: it initialises the dependency resolver, shows a synchronization
 * page, starts a local web API server when a network is available, and then either activates the
 * device from a stored registration or shows the registration page. Once the device is activated,
 * the register view model's SynchronizeAsync is used both for the first sync and for the recurring
 * "Import" background job. Configuration, logging and both view models are resolved once in
 * OnStart and shared with these callbacks. A failure during startup is logged and replaces the
 * main page with an error page.
 */
using System;
using Alvono.Forms.Components;
using Alvono.Forms.Extensions;
using Alvono.Forms.Services;
using Alvono.Forms.ViewModels;
using Alvono.Forms.Views;
using KitchenScreen.Controllers;
using KitchenScreen.Interfaces;
using KitchenScreen.Services;
using KitchenScreen.ViewModel;
using KitchenScreen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain;
using Lantetec.Domain.Sync;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Alvono.Base.Extensions;

namespace KitchenScreen
{
    public partial class App : Application
    {
        private BackgroundJobManager _backgroundJobManager;
        IConfigurationService _configService;
        ILogService _logService;
        private SyncViewModel _syncViewModel;
        RegisterViewModel _registerPageViewModel;

        public App()
        {
            InitializeComponent();
            // Added with += to the process-wide ServicePointManager callback, so it applies to
            // every HTTPS request made through it. A certificate is accepted only when there are
            // no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (se, cert, chain, sslerror) =>
            {
                return sslerror == SslPolicyErrors.None;
            };
        }

        protected override async void OnStart()
        {
            ImageResourceExtension.Init(typeof(App).Assembly);         

            // Must finish before any Resolve call below, because every service and view model
            // comes from this resolver.
            await DependencyResolver.Current.Init();

            _configService = DependencyResolver.Current.Resolve<IConfigurationService>();
            _logService = DependencyResolver.Current.Resolve<ILogService>();
            _registerPageViewModel = DependencyResolver.Current.Resolve<RegisterViewModel>();
            _syncViewModel = DependencyResolver.Current.Resolve<SyncViewModel>();

            // The sync page is shown first and bound to the same view model whose
            // RunSynchronization drives the first sync.
            SynchronizationPage synchronizationPage = new SynchronizationPage();
            synchronizationPage.BindingContext = _syncViewModel;

            MainPage = synchronizationPage;

            // Runs before the activation check, so the local server starts whether or not the
            // device is registered yet.
            InitializeWebApiHost();

            try
            {
                if (!_configService.Config.IsActivated)
                {
                    // A non-null registration is copied into the configuration. LastImportKey is
                    // reset to 0 for the newly activated device, and the server URL is derived
                    // from the registration's environment.
                    var registration = DependencyResolver.Current.Resolve<IActivationService>().GetRegistration();

                    if(registration != null)
                    {
                        _configService.Config.IsActivated = true;
                        _configService.Config.ApiToken = registration.ApiToken;
                        _configService.Config.DeviceId = registration.DeviceId;
                        _configService.Config.LastImportKey = 0;
                        _configService.Config.DeviceName = registration.DeviceName;
                        _configService.Config.ServerUrl = RegisterViewModel.GetServerUrlForEnvironment(registration.Environment);

                        // Inside RunSynchronization, the first sync completes before navigation
                        // starts, because the two awaits run in order.
                        await _syncViewModel.RunSynchronization(async () => 
                        {
                            await _registerPageViewModel.SynchronizeAsync();
                            await _registerPageViewModel.NavigateAsync();
                        });
                    }
                    else
                    {
                        // With no registration, the registration page replaces the sync page.
                        MainPage = new RegisterPage();
                    }
                }
                else
                {
                    // An already activated device navigates straight away; later imports come from
                    // the background job below.
                    await _registerPageViewModel.NavigateAsync();
                }
                // The job is scheduled on both activation paths, including an unregistered device.
                // The IsActivated check inside it makes it do nothing until activation happens.
                _backgroundJobManager = DependencyResolver.Current.Resolve<BackgroundJobManager>();

                _backgroundJobManager.ScheduleAsyncJob("Import", async () => 
                {
                    try
                    {
                        if (_configService.Config.IsActivated)
                        {
                            await _registerPageViewModel.SynchronizeAsync();
                        }

                    }
                    catch (Exception ex)
                    {
                        // The exception is caught and logged here, so it never leaves the job
                        // callback.
                        _logService.Exception<App>(ex, false, nameof(OnStart), "Failed to get export data!");
                    }
                }, null, 60, true);
            }
            catch (Exception ex)
            {
                // The null-conditional keeps a missing log service from throwing again inside this
                // handler.
                _logService?.Exception<App>(ex, true, nameof(OnStart));
                ShowMessage("AppStartFailed", ex);
            }
        }

        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
            
        }

        private void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            // Each connectivity change passes the new access level on, so a regained connection
            // tries to start the server again.
            RefreshListener(e.NetworkAccess);
        }
        private void InitializeWebApiHost()
        {
            // The handler is subscribed before the current state is read, so both the present
            // network and later changes are handled.
            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            var currentNetwork = Xamarin.Essentials.Connectivity.NetworkAccess;
            RefreshListener(currentNetwork);
        }

        private void RefreshListener(Xamarin.Essentials.NetworkAccess current)
        {
            // With no access or unknown access, nothing happens, and a server that is already
            // running is not stopped.
            if (current != Xamarin.Essentials.NetworkAccess.None &&
                current != Xamarin.Essentials.NetworkAccess.Unknown)
            {
                var logService = DependencyResolver.Current.Resolve<ILogService>();
                var networkService = DependencyResolver.Current.Resolve<NetworkService>();
                var kitchenController = DependencyResolver.Current.Resolve<KitchenScreenWebApiController>();

                var kitchenScreenServer = DependencyResolver.Current.Resolve<KitchenScreenServer>();

                // The factory returns the one controller instance resolved in this call.
                kitchenScreenServer.Start<KitchenScreenWebApiController>(() => kitchenController, logService);
            }
        }

        void ShowMessage(string message, Exception exception)
        {
            try
            {
                InitializeComponent();
                // The error page gets a fixed title, the exception message and the full exception
                // text. Any failure while building it is only logged.
                MainPage = new ErrorPage("Something went wrong", exception.Message, exception.ToString());
            }
            catch(Exception ex)
            {
                _logService?.Exception<App>(ex, true, nameof(ShowMessage));
            }
            
        }
    }
}
