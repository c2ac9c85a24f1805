/*
 * Activates the device from a code the user enters: the code yields an environment name, which
 * picks the server address saved in configuration, and the device details are then sent to that
 * server. On success the returned token, ids, name and cloud policy are stored, one
 * synchronization imports exported records through the export service and advances LastImportKey,
 * and the root page is replaced according to activation and login state. Status and errors reach
 * the view through Message, and a busy indicator covers the whole sequence.
 */
using Alvono.Base;
using KitchenScreen.Extensions;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using KitchenScreen.Services;
using Xamarin.Forms;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuabeZo.Shared.Models;
using Alvono.Base.Base.Enums;
using Device = Xamarin.Forms.Device;

namespace KitchenScreen.ViewModel
{
    public class RegisterViewModel : BindableBase
    {
        private readonly IConfigurationService _configService;
        private readonly ILogService _logService;
        private readonly IAppInfo _appInfo;
        private readonly ILocalizer _localizer;
        private readonly IFenritixExportService _fenritixExportService;

        public RegisterViewModel(
            IFenritixExportService fenritixExportService,
            IConfigurationService configurationService,
            ILogService logService,
            IAppInfo appInfo,
            ILocalizer localizer,
            IBusyService busyService)
        {
            this._fenritixExportService = fenritixExportService;
            this._configService = configurationService;
            this._logService = logService;
            this._appInfo = appInfo;
            this._localizer = localizer;

            if (this._configService.Config != null)
            {
                // Records the screen as the class name without "ViewModel", so "RegisterViewModel"
                // stores "Register"; skipped when no configuration is loaded.
                this._configService.Config.CurrentScreen = this.GetType().Name.Replace("ViewModel", string.Empty);
            }

            // Initial prompt; later replaced by an error text or cleared once a valid environment
            // is found.
            this.Message = localizer.Translate("EnterActivationCode");
            this.EnterCommand = new Command(async () =>
            {
                try
                {
                    // Started before any work so the indicator covers validation, activation and
                    // sync; the finally block stops it on every exit, including the early return
                    // for an invalid code.
                    await busyService.Start(message: "", resetTimeOut: false);

                    // A code from which no environment can be read is rejected locally, without
                    // contacting any server.
                    var environment = new ActivationCode(this.Code).GetEnvironment();
                    if (environment == null)
                    {
                        this.Message = localizer.Translate("InvalidCode");
                        return;
                    }
                    else
                    {
                        // The server URL is saved before the WebApiClient below is created from
                        // the same configuration service.
                        this._configService.Config.ServerUrl = GetServerUrlForEnvironment(environment);
                        await this._configService.SaveAsync();
                        // Clears an earlier error such as the invalid-code text.
                        this.Message = null;
                    }

                    using (var client = new WebApiClient(this._configService, this._logService, this._appInfo))
                    {

                        var rds = new RegisterDeviceRequest()
                        {
                            Code = this.Code,
                            DeviceId = this._appInfo.GetDeviceId(),
                            Platform = Xamarin.Forms.Device.RuntimePlatform,
                            Model = this._appInfo.Model,
                            OperatingSystem = this._appInfo.OperatingSystem,
                            SerialNumber=this._appInfo.GetDeviceId(),
                            Vendor = this._appInfo.Vendor
                        };
                        var result = await client.ActivateDevice(rds);
                      
                        // A null or empty ErrorMessage counts as success; any other text is shown
                        // to the user as it is and nothing is stored.
                        if (string.IsNullOrEmpty(result.ErrorMessage))
                        {
                            this._configService.Config.IsActivated = true;
                            this._configService.Config.ApiToken = result.ApiToken;
                            this._configService.Config.DeviceId = result.DeviceId;
                            // Reset to 0 so the first sync after activation hands 0 to the export
                            // service as the previous key.
                            this._configService.Config.LastImportKey = 0;
                            this._configService.Config.ProxyDeviceId = result.ProxyDeviceId;
                            this._configService.Config.ProxyDeviceIp = result.ProxyDeviceIp;
                            this._configService.Config.DeviceName = result.DeviceName;
                            // True only when CompanySettings is present and its policy is
                            // SendKitchenTicketsViaCloud; a missing CompanySettings makes the
                            // comparison false.
                            this._configService.Config.UseCloud = result.CompanySettings?.KitchenDistributionPolicy == KitchenDistributionPolicy.SendKitchenTicketsViaCloud;

                            // Persisted before syncing, so the activation is kept even if the sync
                            // below throws, in which case the catch shows the registration failure
                            // message.
                            await this._configService.SaveAsync();
                            if (this._configService.Config.IsActivated)
                            {
                                // Eerst synch
                                await busyService.SetMessage("Synchronizing...");
                                await this.SynchronizeAsync();
                            }

                            // Runs after the sync; with IsActivated set it leads to the main page
                            // when a user is stored and to the login page otherwise.
                            await this.NavigateAsync();
                            this.Code = null;
                        }
                        else
                        {
                            this.Message = result?.ErrorMessage;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the network call, saving or syncing ends here; the user
                    // sees a generic translated message while the details go to the log.
                    this.Message = localizer.Translate("FailedToRegisterDevice");
                    this._logService.Exception<RegisterViewModel>(ex, method: nameof(this.EnterCommand), message: "Failed to register device - " + ex.Message);
                }
                finally
                {
                    await busyService.Stop();
                }
            });
        }
        /// <summary>
        /// Chooses the root page from configuration: activated with a stored user goes to
        /// MainPageEx, activated without one to LoginPage, and not activated to RegisterPage, each
        /// wrapped in a new NavigationPage.
        /// </summary>
        public async Task NavigateAsync()
        {
            if (this._configService.Config.IsActivated)
            {
                if (this._configService.Config.LoggedUser != null)
                {
                    // MainPage is replaced on the main thread because this may run in a
                    // continuation after awaits, and Xamarin.Forms pages must be changed on the UI
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage = new NavigationPage(new MainPageEx());
                    });
                }
                else if (this._configService.Config.IsActivated)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage = new NavigationPage(new Views.LoginPage());
                    });
                }
                else
                {
                    await this._configService.ClearAsync();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage = new NavigationPage(new Views.RegisterPage());
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.Current.MainPage = new NavigationPage(new Views.RegisterPage());
                });
            }
        }

        /// <summary>
        /// Fetches one export batch and, if it holds any items, maps them to ImportResultItem, lets
        /// the export service insert or update them and then records progress; a null or empty
        /// result changes nothing.
        /// </summary>
        public async Task SynchronizeAsync()
        {
            using (var client = new WebApiClient(this._configService, this._logService, this._appInfo))
            {
                this._logService.Information<App>($"Get export data from key {this._configService.Config.LastImportKey}" + $", serverip: {this._configService.Config.ServerUrl}");

                var resultItems = new System.Collections.Generic.List<ImportResultItem>();
                long lastImportedKey = 0;
                var result = await client.GetFenritixExport(lastImportedKey);

                if (result != null && result.Items.Any())
                {
                    resultItems.AddRange(result.Items.Select(x => new ImportResultItem()
                    {
                        Id = x.Id,
                        BosRecordType = x.RecordType,
                        BosRecordKey = x.RecordKey,
                        BosRecordData = x.RecordData
                    }));

                    // The new key is the largest Id in the batch regardless of order, e.g. items
                    // with Ids 12, 15 and 14 store 15.
                    lastImportedKey = resultItems.Max(x => x.Id);
                    // Receives the key stored before this batch; configuration is updated only
                    // after processing returns, so an exception here leaves LastImportKey as it
                    // was.
                    await this._fenritixExportService.ProcessInsertOrUpdateRecords(resultItems, this._configService.Config.LastImportKey);
                    this._configService.Config.LastImportKey = lastImportedKey;
                    this._configService.Config.LastSyncDate = DateTime.Now;
                    await this._configService.SaveAsync();
                }
            }
        }

        /// <summary>
        /// Maps an environment name to a server base address; a name not matching any case leaves
        /// result at its initial value.
        /// </summary>
        public static string GetServerUrlForEnvironment(string env)
        {
            var result = "";
            switch (env)
            {
                case "local":
                    result = "http://localhost:62050/";
                    break;
                case "dev":
                    result = "http://172.20.16.105:62050";
                    break;
                case "acceptance":
                    result = "https://demo.possystem.example:6443";
                    break;
                case "prod":
                    result = "https://portal.possystem.example";
                    break;
                case "tgi.dev":
                    result = "http://172.20.16.105:8050";
                    break;
                case "tgi.test":
                    result = "https://api-test.venuegroup.example";
                    break;
                case "tgi.acceptance":
                    result = "https://api-acceptance.venuegroup.example";
                    break;
                case "tgi.prod":
                    result = "https://api.venuegroup.example";
                    break;
            }
            return result;
        }

        public ICommand EnterCommand { get; }
        private string _code;
        public string Code
        {
            get { return this._code; }
            set
            {
                // Ordinal comparison skips the change notification when the same text is assigned
                // again.
                if (string.Equals(this._code, value, StringComparison.Ordinal))
                    return;
                this._code = value;
                this.RaisePropertyChanged();
            }
        }

        private string _message;
        public string Message
        {
            get { return this._message; }
            set
            {
                if (string.Equals(this._message, value, StringComparison.Ordinal))
                    return;
                this._message = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
