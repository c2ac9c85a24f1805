/*
 * Backs the point-of-sale settings screen. The constructor stores its services, fills a few
 * bindable properties from global state and the sale page settings, and builds the commands. Those
 * commands cover hardware tests, eKasa actions, database upload and reset, tile layout,
 * diagnostics and shutdown. InitializeAsync must run next: it subscribes HandleOnPropertyChanged
 * before loading the remaining values, and from then on most property edits are written back to
 * IGlobalState by that handler. Some edits also reset navigation. Tile rows, columns and font size
 * are applied only when their commands run, after validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Extensions;
using Alvono.Base.Common.Enums;
using Alvono.Base.Base.Enums;
using Alvono.Base.Models;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Base;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Models.Notifications;
using Lantetec.Domain.Models.Sale;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>
    /// Relies on ViewModelBase for RaisePropertyChanged and the PropertyChanged event that
    /// InitializeAsync hooks; every settable property below skips equal values, stores the new one,
    /// then raises the change.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Placeholder put at index 0 of UsbDevices to mean no device; HandleOnPropertyChanged
        /// turns it back into an empty string before storing a scale or drawer name.
        /// </summary>
        private const string NoUsbDeviceSymbol = "-";

        private readonly IGlobalState _globalState;
        private readonly IDatabaseService _databaseService;
        private readonly ILogService _logService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly IDialogService _dialogService;
        private readonly IDisplayService _displayService;
        private readonly ILocalPreferences _localPreferences;
        private readonly ILocalizer _localizer;
        private readonly IScaleService _scaleService;
        private readonly ISalePageSettings _salePageSettings;
        private readonly IRepository<Location> _locationRepository;
        private readonly ICashDrawerService _cashDrawerService;
        private readonly IUsbService _usbService;
        private readonly IKitchenPrinterService _kitchenPrinterService;
        private readonly ISyncWebApi _syncWebApi;
        private readonly IConnectionService _connectionService;
        private readonly IActionHandlerManager _actionHandlerManager;
        private readonly IAppMessageService _messageService;
        private readonly INavigationService _navigationService;
        private readonly IUserService _userService;
        private readonly ISlovakFiscalWrapperService _modernPosEkasaWrapperService;

        /// <summary>
        /// Concrete helpers used only by commands: _drawer by TestDrawer, _kitchenService by
        /// SaveKitchenPrinter, _ekasaService by the two eKasa commands and _syncService by
        /// ResetImport.
        /// </summary>
        private readonly DrawerService _drawer;
        private readonly KitchenService _kitchenService;
        private readonly EkasaService _ekasaService;
        private readonly SyncService _syncService;

        /// <summary>
        /// GetWeightAsync uses this device when it is set and otherwise looks up the scale among
        /// the USB devices by ScaleDeviceName.
        /// </summary>
        private readonly IUsbDevice _scaleDevice;

        /// <summary>
        /// Re-entry guard for SendDbToServerCommandAsync; it is set before the first await and
        /// cleared in that method's finally block, so a second tap while an upload runs returns at
        /// once.
        /// </summary>
        private bool _sendingDbFile;
        private ICommand _reinitializeDatabaseCommand;
        private List<Location> _locations;
        private List<string> _deviceDisplayModes;
        private Location _selectedLocation;
        private List<EnumItem<Handedness>> _handednesses;
        private EnumItem<Handedness> _selectedHandedness;
        private bool _isEnabledChangeLocation;
        private bool _isCashDrawerEnabled;
        private string _selectedDeviceDisplayMode;
        private List<string> _usbDevices;
        private string _selectedScaleDevice;
        private string _selectedDrawerDevice;
        private string _selectedKitchenDevice;
        private SlovakFiscalUpdateReceipt _receiptToUpdate;
        private string _ekasaUrl;
        private bool _failedReceiptVisibility;
        private LanguageItem _selectedLanguage;
        private string _webUrl;
        private string _identityDataUrl;
        private string _authDataUrl;
        private string _currencySymbol;
        private string _currencyInfo;
        private bool _userCanEdit;
        private bool _allowReturningFromSubgroup;
        private string _mobileWebApiUrl;
        private bool _useSecondDeviceService;
        private bool _volumeUpDownScanner;
        private bool _askCustomerInfo;
        private int? _tilesRows;
        private int? _tilesColumns;
        private int _tilesFontSize;
        private int _receiptRatio;
        private bool _isDetailedLogEnabled;

        /// <summary>
        /// secondDisplayService, busyViewModel, startupService and commandFactory are not kept in
        /// fields; the first three live on only inside the command lambdas that capture them.
        /// </summary>
        public SettingsViewModel(IGlobalState globalState,
                                 IDatabaseService databaseService,
                                 ILogService logService,
                                 IPosTicketStorage posTicketStorage,
                                 ISecondDisplayService secondDisplayService,
                                 IDialogService dialogService,
                                 IDisplayService displayService,
                                 ILocalPreferences localPreferences,
                                 ILocalizer localizer,
                                 IScaleService scaleService,
                                 IBusyViewModel busyViewModel,
                                 ISalePageSettings salePageSettings,
                                 IRepository<Location> locationRepository,
                                 ICashDrawerService cashDrawerService,
                                 IUsbService usbService,
                                 IKitchenPrinterService kitchenPrinterService,
                                 ISyncWebApi syncWebApi,
                                 IConnectionService connectionService,
                                 IActionHandlerManager actionHandlerManager,
                                 IAppMessageService messageService,
                                 INavigationService navigationService,
                                 IStartupService startupService,
                                 IUserService userService,
                                 ISlovakFiscalWrapperService modernPosEkasaWrapperService,
                                 CommandFactory commandFactory,
                                 DrawerService drawer,
                                 KitchenService kitchenService,
                                 EkasaService ekasaService,
                                 SyncService syncService)
        {
            _globalState = globalState;
            _databaseService = databaseService;
            _logService = logService;
            _posTicketStorage = posTicketStorage;
            _dialogService = dialogService;
            _displayService = displayService;
            _localPreferences = localPreferences;
            _localizer = localizer;
            _scaleService = scaleService;
            _salePageSettings = salePageSettings;
            _locationRepository = locationRepository;
            _cashDrawerService = cashDrawerService;
            _usbService = usbService;
            _kitchenPrinterService = kitchenPrinterService;
            _syncWebApi = syncWebApi;
            _connectionService = connectionService;
            _actionHandlerManager = actionHandlerManager;
            _messageService = messageService;
            _navigationService = navigationService;
            _userService = userService;
            _modernPosEkasaWrapperService = modernPosEkasaWrapperService;

            _drawer = drawer;
            _kitchenService = kitchenService;
            _ekasaService = ekasaService;
            _syncService = syncService;

            // These assignments run before InitializeAsync subscribes HandleOnPropertyChanged, so
            // they raise PropertyChanged for the view but write nothing back to global state.
            Languages = globalState.Languages;
            // The handler turns the selected entry back into an enum with Enum.Parse, so each
            // string must be an exact DeviceDisplayModeEnum member name, as ToString gives here.
            DeviceDisplayModes = new List<string>
            {
                DeviceDisplayModeEnum.SymbolTwoLines.ToString(),
                DeviceDisplayModeEnum.SymbolThreeLines.ToString(),
                DeviceDisplayModeEnum.SymbolFourLines.ToString()
            };
            SelectedDeviceDisplayMode = salePageSettings.DeviceDisplayMode.ToString();
            CurrencySymbol = GlobalConstants.CurrencySymbol;
            // Builds the label from the short name and the symbol, for example "EUR (€)" when
            // those constants are "EUR" and "€".
            CurrencyInfo = $"{GlobalConstants.CurrencyShortName} ({GlobalConstants.CurrencySymbol})";
            Handednesses = globalState.Handednesses;
            UseSecondDeviceService = globalState.UseSecondDeviceService;
            MobileWebApiUrl = globalState.MobileWebApiUrl;
            TilesRows = salePageSettings.TileRows;
            TilesColumns = salePageSettings.TileColumns;
            IsCashDrawerEnabled = globalState.IsCashDrawerEnabled;

            // Reads the scale through GetWeightAsync; a null weight means no service, no matching
            // device or a logged exception, and shows TestFailed.
            TestScaleCommand = commandFactory.CreateCommand<SettingsViewModel>("TestScale",
                async () =>
                {
                    var weight = await GetWeightAsync();

                    if (weight.HasValue)
                    {
                        // The decimal is concatenated as text, so a weight of 1.25 shows as the
                        // translated label followed by ": 1.25" in the current culture's number
                        // format.
                        await _dialogService.Message(localizer.Translate("Weight") + ": " + weight);
                    }
                    else
                    {
                        await _dialogService.MessageTranslated("TestFailed");
                    }
                });

            // OpenDrawerAsync returns whether DrawerService managed to open the drawer, and that
            // choice picks the DrawerOpened or TestFailed message.
            TestDrawerCommand = commandFactory.CreateCommand<SettingsViewModel>("TestDrawer",
                async () =>
                {
                    if (await OpenDrawerAsync())
                    {
                        await _dialogService.MessageTranslated("DrawerOpened");
                    }
                    else
                    {
                        await _dialogService.MessageTranslated("TestFailed");
                    }
                });

            SaveKitchenPrinterCommand = commandFactory.CreateCommand<SettingsViewModel>("SaveKitchenPrinter",
                async () => { await SaveKitchenPrinterAsync(); });

            // Both eKasa commands hand off to EkasaService; UpdateFailedReceipt passes the
            // ReceiptToUpdate that InitializeAsync loaded from the wrapper service.
            SetAuthorizationDataActionCommand = commandFactory.CreateCommand<SettingsViewModel>("SetAuthorizationData",
                async () => { await SetAuthorizationDataActionAsync(); });

            UpdateFailedReceiptCommand = commandFactory.CreateCommand<SettingsViewModel>("UpdateFailedReceipt",
                async () => { await UpdateFailedReceiptAsync(); });

            SendDbToServerDatabaseCommand = commandFactory.CreateCommand<SettingsViewModel>("SendDbToServer",
                async () => { await SendDbToServerCommandAsync(); });

            // Asks for confirmation with translated title and button texts; only on Ok does it
            // kill the current process, so nothing after that line runs.
            ShutDownCommand = commandFactory.CreateCommand<SettingsViewModel>("Exit",
                async () =>
                {
                    if (await _dialogService.Confirm(_localizer.Translate("ReallyExit"),
                                                     _localizer.Translate("ClosingApplication"),
                                                     _localizer.Translate("Ok"),
                                                     _localizer.Translate("Back")))
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                });

            // Awaits the wrapper's offline document query; whatever it returns is discarded and no
            // message is shown from here.
            LoadOfflineCountActionCommand = commandFactory.CreateCommand<SettingsViewModel>("LoadOffline",
                async () =>
                {
                    await _modernPosEkasaWrapperService.GetOfflineDocuments();
                });

            BalanceCorrectionCommand = commandFactory.CreateCommand<SettingsViewModel>(nameof(BalanceCorrection),
                async () => { await BalanceCorrection(); });

            ReinitializeDatabaseCommand = commandFactory.CreateCommand<SettingsViewModel>(nameof(ReinitializeDatabase),
                async () => { await ReinitializeDatabase(); });

            SetTilesCommand = commandFactory.CreateCommand<SettingsViewModel>(nameof(SetTiles),
                async () => { await SetTiles(); });

            SetTilesFontSizeCommand = commandFactory.CreateCommand<SettingsViewModel>(nameof(SetTiles),
                async () => { await SetTilesFontSize(); });

            // LastSyncId is zeroed before Resync is called, so anything reading it during the
            // resync sees 0; Resync is not awaited because this lambda is synchronous.
            ResetImportCommand = commandFactory.CreateCommand<SettingsViewModel>("ResetImport",
                () =>
                {
                    _globalState.LastSyncId = 0;
                    _syncService.Resync();
                });

            AdddToStartupCommand = commandFactory.CreateCommand<SettingsViewModel>("AddToStartup",
                () =>
                {
                    startupService.RequestAddToStartup();
                });

            // Asks for a code; the diagnostic page opens only when the input succeeded and the
            // text equals the fixed code string exactly, and a cancel or mismatch does nothing.
            DiagnosticsCommand = commandFactory.CreateCommand<SettingsViewModel>("Diagnostics",
              async () =>
              {
                  var code = string.Empty;

                  var result = await _dialogService.GetStringInput("Enter code", string.Empty, defaultValue: code);

                  if (result.Success && result.Value.Equals("26837847"))
                  {
                      await _navigationService.ShowModalPage<DiagnosticViewModel>();
                  }
              });

            // Shows the busy indicator while the display service lets the user choose a screen,
            // then reads the saved SecondDisplayName preference to decide whether a real screen
            // was picked.
            SelectSecondScreenCommand = commandFactory.CreateCommand<SettingsViewModel>("SelectSecondScreen",
            async () =>
            {
                busyViewModel.IsBusy = true;
                await _displayService.ChooseSecondDisplay(true);
                var flag = _localPreferences.Get("SecondDisplayName");

                if (flag != null && !flag.Equals(localizer.Translate("NoSecondScreen")))
                {
                    await secondDisplayService.ShowLogoPage();
                }
                busyViewModel.IsBusy = false;
                // SecondScreenName is computed from preferences and raises nothing itself, so it
                // is refreshed by hand after the choice.
                RaisePropertyChanged("SecondScreenName");
            });
        }

        /// <summary>
        /// Unlike the other commands this one has a notifying setter; the constructor assigns it
        /// through that setter before any handler is subscribed.
        /// </summary>
        public ICommand ReinitializeDatabaseCommand
        {
            get => _reinitializeDatabaseCommand;
            set
            {
                if (Equals(_reinitializeDatabaseCommand, value))
                {
                    return;
                }

                _reinitializeDatabaseCommand = value;
                RaisePropertyChanged(nameof(ReinitializeDatabaseCommand));
            }
        }

        /// <summary>
        /// The get-only commands are assigned once in the constructor and never replaced.
        /// </summary>
        public ICommand TestScaleCommand { get; }

        public ICommand SelectSecondScreenCommand { get; }

        public ICommand TestDrawerCommand { get; }

        public ICommand SaveKitchenPrinterCommand { get; }

        public ICommand BalanceCorrectionCommand { get; }

        public ICommand SetAuthorizationDataActionCommand { get; }

        public ICommand LoadOfflineCountActionCommand { get; }

        public ICommand UpdateFailedReceiptCommand { get; }

        public ICommand SendDbToServerDatabaseCommand { get; }

        public ICommand AdddToStartupCommand { get; }

        public ICommand ShutDownCommand { get; }

        public ICommand DiagnosticsCommand { get; }

        public ICommand SetTilesCommand { get; }

        public ICommand SetTilesFontSizeCommand { get; }

        public ICommand ResetImportCommand { get; }

        /// <summary>
        /// Shares the list held by global state; InitializeAsync picks SelectedLanguage from it by
        /// language code.
        /// </summary>
        public List<LanguageItem> Languages { get; }

        /// <summary>
        /// Equals on two lists compares references, so assigning a new list with the same items
        /// still raises a change; the same holds for the other list properties.
        /// </summary>
        public List<Location> Locations
        {
            get => _locations;
            set
            {
                if (Equals(Locations, value))
                {
                    return;
                }

                _locations = value;
                RaisePropertyChanged(nameof(Locations));
            }
        }

        public List<string> DeviceDisplayModes
        {
            get => _deviceDisplayModes;
            set
            {
                if (Equals(DeviceDisplayModes, value))
                {
                    return;
                }

                _deviceDisplayModes = value;
                RaisePropertyChanged(nameof(DeviceDisplayModes));
            }
        }

        public Location SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                if (Equals(_selectedLocation, value))
                {
                    return;
                }

                _selectedLocation = value;
                RaisePropertyChanged(nameof(SelectedLocation));
            }
        }

        public List<EnumItem<Handedness>> Handednesses
        {
            get => _handednesses;
            set
            {
                if (Equals(Handednesses, value))
                {
                    return;
                }

                _handednesses = value;
                RaisePropertyChanged(nameof(Handednesses));
            }
        }

        public EnumItem<Handedness> SelectedHandedness
        {
            get => _selectedHandedness;
            set
            {
                if (Equals(SelectedHandedness, value))
                {
                    return;
                }

                _selectedHandedness = value;
                RaisePropertyChanged(nameof(SelectedHandedness));
            }
        }

        /// <summary>
        /// Loaded from global state for display; the location branch of HandleOnPropertyChanged
        /// checks _globalState.IsEnabledChangeLocation rather than this property.
        /// </summary>
        public bool IsEnabledChangeLocation
        {
            get => _isEnabledChangeLocation;
            set
            {
                if (_isEnabledChangeLocation == value)
                {
                    return;
                }

                _isEnabledChangeLocation = value;
                RaisePropertyChanged(nameof(IsEnabledChangeLocation));
            }
        }

        /// <summary>
        /// Once InitializeAsync has run, changing this stores it in global state and, when it is
        /// turned on, prepares and opens the drawer behind a progress dialog.
        /// </summary>
        public bool IsCashDrawerEnabled
        {
            get => _isCashDrawerEnabled;
            set
            {
                if (_isCashDrawerEnabled == value)
                {
                    return;
                }

                _isCashDrawerEnabled = value;
                RaisePropertyChanged(nameof(IsCashDrawerEnabled));
            }
        }

        public string SelectedDeviceDisplayMode
        {
            get => _selectedDeviceDisplayMode;
            set
            {
                if (string.Equals(_selectedDeviceDisplayMode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedDeviceDisplayMode = value;
                RaisePropertyChanged(nameof(SelectedDeviceDisplayMode));
            }
        }

        /// <summary>
        /// After a successful load the first entry is NoUsbDeviceSymbol and the rest are device
        /// names, which can be null because the selector uses d?.Name.
        /// </summary>
        public List<string> UsbDevices
        {
            get => _usbDevices;
            set
            {
                if (Equals(UsbDevices, value))
                {
                    return;
                }

                _usbDevices = value;
                RaisePropertyChanged(nameof(UsbDevices));
            }
        }

        /// <summary>
        /// Holds either a device name or NoUsbDeviceSymbol; the handler stores an empty scale name
        /// for the placeholder or a blank value.
        /// </summary>
        public string SelectedScaleDevice
        {
            get => _selectedScaleDevice;
            set
            {
                if (string.Equals(_selectedScaleDevice, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedScaleDevice = value;
                RaisePropertyChanged(nameof(SelectedScaleDevice));
            }
        }

        public string SelectedDrawerDevice
        {
            get => _selectedDrawerDevice;
            set
            {
                if (string.Equals(_selectedDrawerDevice, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedDrawerDevice = value;
                RaisePropertyChanged(nameof(SelectedDrawerDevice));
            }
        }

        public string SelectedKitchenDevice
        {
            get => _selectedKitchenDevice;
            set
            {
                if (string.Equals(_selectedKitchenDevice, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedKitchenDevice = value;
                RaisePropertyChanged(nameof(SelectedKitchenDevice));
            }
        }

        /// <summary>
        /// Failed receipt reported by the eKasa wrapper at initialization;
        /// UpdateFailedReceiptCommand resends this value through EkasaService.
        /// </summary>
        public SlovakFiscalUpdateReceipt ReceiptToUpdate
        {
            get => _receiptToUpdate;
            set
            {
                if (Equals(_receiptToUpdate, value))
                {
                    return;
                }

                _receiptToUpdate = value;
                RaisePropertyChanged(nameof(ReceiptToUpdate));
            }
        }

        public string EkasaUrl
        {
            get => _ekasaUrl;
            set
            {
                if (string.Equals(_ekasaUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _ekasaUrl = value;
                RaisePropertyChanged(nameof(EkasaUrl));
            }
        }

        /// <summary>
        /// Set to true by InitializeAsync only when a failed receipt was found, and only when eKasa
        /// is enabled.
        /// </summary>
        public bool FailedReceiptVisibility
        {
            get => _failedReceiptVisibility;
            set
            {
                if (_failedReceiptVisibility == value)
                {
                    return;
                }

                _failedReceiptVisibility = value;
                RaisePropertyChanged(nameof(FailedReceiptVisibility));
            }
        }

        /// <summary>
        /// After initialization, choosing a language whose code differs from the stored one saves
        /// it and resets navigation.
        /// </summary>
        public LanguageItem SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                if (Equals(_selectedLanguage, value))
                {
                    return;
                }

                _selectedLanguage = value;
                RaisePropertyChanged(nameof(SelectedLanguage));
            }
        }

        public string WebUrl
        {
            get => _webUrl;
            set
            {
                if (string.Equals(_webUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _webUrl = value;
                RaisePropertyChanged(nameof(WebUrl));
            }
        }

        /// <summary>
        /// InitializeAsync sets this and AuthDataUrl to fixed file names; no handler branch writes
        /// either of them back.
        /// </summary>
        public string IdentityDataUrl
        {
            get => _identityDataUrl;
            set
            {
                if (string.Equals(_identityDataUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identityDataUrl = value;
                RaisePropertyChanged(nameof(IdentityDataUrl));
            }
        }

        public string AuthDataUrl
        {
            get => _authDataUrl;
            set
            {
                if (string.Equals(_authDataUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _authDataUrl = value;
                RaisePropertyChanged(nameof(AuthDataUrl));
            }
        }

        public string CurrencySymbol
        {
            get => _currencySymbol;
            set
            {
                if (string.Equals(_currencySymbol, value, StringComparison.Ordinal))
                {
                    return;
                }

                _currencySymbol = value;
                RaisePropertyChanged(nameof(CurrencySymbol));
            }
        }

        public string CurrencyInfo
        {
            get => _currencyInfo;
            set
            {
                if (string.Equals(_currencyInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _currencyInfo = value;
                RaisePropertyChanged(nameof(CurrencyInfo));
            }
        }

        /// <summary>
        /// True when the logged user has the CanEditProfile access code; it is read once in
        /// InitializeAsync.
        /// </summary>
        public bool UserCanEdit
        {
            get => _userCanEdit;
            set
            {
                if (_userCanEdit == value)
                {
                    return;
                }

                _userCanEdit = value;
                RaisePropertyChanged(nameof(UserCanEdit));
            }
        }

        public bool AllowReturningFromSubgroup
        {
            get => _allowReturningFromSubgroup;
            set
            {
                if (_allowReturningFromSubgroup == value)
                {
                    return;
                }

                _allowReturningFromSubgroup = value;
                RaisePropertyChanged(nameof(AllowReturningFromSubgroup));
            }
        }

        /// <summary>
        /// Each change after initialization is copied straight to _globalState.MobileWebApiUrl
        /// without checks.
        /// </summary>
        public string MobileWebApiUrl
        {
            get => _mobileWebApiUrl;
            set
            {
                if (string.Equals(_mobileWebApiUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _mobileWebApiUrl = value;
                RaisePropertyChanged(nameof(MobileWebApiUrl));
            }
        }

        public bool UseSecondDeviceService
        {
            get => _useSecondDeviceService;
            set
            {
                if (_useSecondDeviceService == value)
                {
                    return;
                }

                _useSecondDeviceService = value;
                RaisePropertyChanged(nameof(UseSecondDeviceService));
            }
        }

        public bool VolumeUpDownScanner
        {
            get => _volumeUpDownScanner;
            set
            {
                if (_volumeUpDownScanner == value)
                {
                    return;
                }

                _volumeUpDownScanner = value;
                RaisePropertyChanged(nameof(VolumeUpDownScanner));
            }
        }

        /// <summary>
        /// Read from global state on every access and never raised, so the view sees a change only
        /// when it re-reads the property.
        /// </summary>
        public bool IsEnabledEkasa => _globalState.IsEnabledEkasa;

        public bool AskCustomerInfo
        {
            get => _askCustomerInfo;
            set
            {
                if (_askCustomerInfo == value)
                {
                    return;
                }

                _askCustomerInfo = value;
                RaisePropertyChanged(nameof(AskCustomerInfo));
            }
        }

        /// <summary>
        /// True only when the display service reports a second screen and the app runs on UWP; it
        /// has no change notification.
        /// </summary>
        public bool HasSecondScreen => _displayService.HasSecondScreen() && Xamarin.Forms.Device.RuntimePlatform == "UWP";

        /// <summary>
        /// Falls back to the translated "SelectSecondScreen" prompt while no display name has been
        /// saved.
        /// </summary>
        public string SecondScreenName
            => _localPreferences.Get("SecondDisplayName") ?? _localizer.Translate("SelectSecondScreen");

        /// <summary>
        /// Edits stay local until SetTilesCommand runs; Equals on boxed int? compares values, so
        /// setting the same number raises nothing.
        /// </summary>
        public int? TilesRows
        {
            get => _tilesRows;
            set
            {
                if (Equals(TilesRows, value))
                {
                    return;
                }

                _tilesRows = value;
                RaisePropertyChanged(nameof(TilesRows));
            }
        }

        public int? TilesColumns
        {
            get => _tilesColumns;
            set
            {
                if (Equals(TilesColumns, value))
                {
                    return;
                }

                _tilesColumns = value;
                RaisePropertyChanged(nameof(TilesColumns));
            }
        }

        /// <summary>
        /// Applied by SetTilesFontSizeCommand only, and only when positive and different from the
        /// stored size.
        /// </summary>
        public int TilesFontSize
        {
            get => _tilesFontSize;
            set
            {
                if (_tilesFontSize == value)
                {
                    return;
                }

                _tilesFontSize = value;
                RaisePropertyChanged(nameof(TilesFontSize));
            }
        }

        /// <summary>
        /// Unlike the tile values this is applied on every change via SetReceiptRatio, which
        /// accepts only 10 to 90.
        /// </summary>
        public int ReceiptRatio
        {
            get => _receiptRatio;
            set
            {
                if (_receiptRatio == value)
                {
                    return;
                }

                _receiptRatio = value;
                RaisePropertyChanged(nameof(ReceiptRatio));
            }
        }

        public bool IsDetailedLogEnabled
        {
            get => _isDetailedLogEnabled;
            set
            {
                if (_isDetailedLogEnabled == value)
                {
                    return;
                }

                _isDetailedLogEnabled = value;
                RaisePropertyChanged(nameof(IsDetailedLogEnabled));
            }
        }

        /// <summary>
        /// Subscribes first, so every later assignment here passes through HandleOnPropertyChanged;
        /// its per-branch comparisons keep loading stored values from causing writes or navigation
        /// resets.
        /// </summary>
        public override async Task InitializeAsync()
        {
            base.PropertyChanged += HandleOnPropertyChanged;
            // Find returns null when the stored handedness has no entry, and the handler ignores a
            // null selection.
            SelectedHandedness = Handednesses.Find(c => c.Value == _globalState.Handedness);
            // The stored language code matches global state, so the handler's comparison prevents
            // a navigation reset on load.
            SelectedLanguage = Languages.Find(c => c.Code == _globalState.SelectedLanguageCode);
            Locations = _locationRepository.GetAll().ToList();
            // Matches by id and gives null when the stored LocationId is not among the
            // repository's locations.
            SelectedLocation = Locations.Find(c => c.Id == _globalState.LocationId);
            IsEnabledChangeLocation = _globalState.IsEnabledChangeLocation;
            // A stored true changes the default false, so the handler writes it back and calls
            // DetailedLoggingEnabled(true).
            IsDetailedLogEnabled = _globalState.IsDetailedLogEnabled;
            WebUrl = _globalState.WebUrl;
            IdentityDataUrl = "identityData.xml";
            AuthDataUrl = "authData.xml";

            SelectedKitchenDevice = _globalState.KitchenPrinterDevice;

            // Dereferences LoggedUser, so a user must be logged in before this screen initializes.
            UserCanEdit = _globalState.LoggedUser.HasAccess(PosAccessCodeEnum.CanEditProfile.ToIntString());

            VolumeUpDownScanner = _globalState.VolumeUpDownScanner;
            AskCustomerInfo = _globalState.AskCustomerInfo;
            AllowReturningFromSubgroup = _globalState.AllowReturningFromSubgroup;
            // Passes through SetReceiptRatio, which finds the value equal to the stored one and
            // writes nothing.
            ReceiptRatio = _globalState.ReceiptRatio;
            TilesFontSize = _globalState.TilesFontSize;

            // A USB failure is logged and leaves UsbDevices and both device selections unset,
            // while the rest of initialization still completes.
            try
            {
                var devices = (await _usbService.GetUsbDevices()).Select(d => d?.Name).ToList();
                // The placeholder goes first so a "no device" choice is always on offer, even when
                // no USB devices are found.
                devices.Insert(0, NoUsbDeviceSymbol);

                UsbDevices = devices;
                // The handler later maps NoUsbDeviceSymbol back to an empty name, so the stored
                // value and the selection round-trip.
                SelectedScaleDevice = _globalState.ScaleDeviceName.IfNullOrWhiteSpace(NoUsbDeviceSymbol);
                SelectedDrawerDevice = _globalState.DrawerDeviceName.IfNullOrWhiteSpace(NoUsbDeviceSymbol);
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, message: "USB device loading exception");
            }

            // The null-conditional calls leave ReceiptToUpdate null and the failed-receipt section
            // hidden when the wrapper service is null.
            if (_globalState.IsEnabledEkasa)
            {
                try
                {
                    ReceiptToUpdate = _modernPosEkasaWrapperService?.ReceiptToUpdate;
                    FailedReceiptVisibility = ReceiptToUpdate != null;
                    EkasaUrl = _modernPosEkasaWrapperService?.Url;
                }
                catch (Exception ex)
                {
                    _logService.Exception(this, ex, message: "Ekasa loading exception");
                }
            }
        }

        /// <summary>
        /// Routes each property change to at most one branch by name; because it is async void, the
        /// raiser does not wait for awaited work such as ResetNavigation or the drawer preparation.
        /// </summary>
        private async void HandleOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedLanguage) && SelectedLanguage != null)
            {
                //Save and reset navigation only if selected language is different
                if (_globalState.SelectedLanguageCode != SelectedLanguage.Code)
                {
                    // The new code is saved before the reset so the rebuilt pages are created with
                    // the chosen language.
                    _globalState.SelectedLanguageCode = SelectedLanguage.Code;
                    await ResetNavigation();
                }
            }
            else if (e.PropertyName == nameof(IsDetailedLogEnabled))
            {
                _globalState.IsDetailedLogEnabled = IsDetailedLogEnabled;
                _logService.DetailedLoggingEnabled(IsDetailedLogEnabled);
            }
            else if (e.PropertyName == nameof(IsCashDrawerEnabled))
            {
                // Stored first; turning the drawer off skips the dialog, but the notification
                // below is still published.
                _globalState.IsCashDrawerEnabled = IsCashDrawerEnabled;

                if (_globalState.IsCashDrawerEnabled)
                {
                    var model = new MessagePopupDialogViewModel(_localizer)
                    {
                        Message = _localizer.Translate("PreparingCashDrawer")
                    };

                    // The same dialog model is shown for both steps, and its Message is changed in
                    // place between preparing and opening the drawer.
                    await _navigationService.ShowProgressDialog(false, model);
                    await _cashDrawerService.PrepareDrawerAsync(_logService);

                    model.Message = _localizer.Translate("OpeningCashDrawer");
                    await _cashDrawerService.OpenDrawer();

                    await _navigationService.HideProgressDialog();
                }

                _messageService.Publish(AppEvent.Notification, new CashDrawerNotification(true));
            }
            else if (e.PropertyName == nameof(ReceiptRatio))
            {
                SetReceiptRatio();
            }

            else if (e.PropertyName == nameof(WebUrl))
            {
                _globalState.WebUrl = WebUrl;
            }
            else if (e.PropertyName == nameof(MobileWebApiUrl))
            {
                _globalState.MobileWebApiUrl = MobileWebApiUrl;
            }
            else if (e.PropertyName == nameof(UseSecondDeviceService))
            {
                _globalState.UseSecondDeviceService = UseSecondDeviceService;
            }
            else if (e.PropertyName == nameof(SelectedLocation) && _globalState.IsEnabledChangeLocation)
            {
                if (_globalState.LocationId != SelectedLocation.Id)
                {
                    _globalState.LocationName = SelectedLocation.Name;
                }
            }
            else if (e.PropertyName == nameof(SelectedDeviceDisplayMode))
            {
                // Parses the chosen string back to the enum, for example "SymbolThreeLines"
                // becomes DeviceDisplayModeEnum.SymbolThreeLines.
                _salePageSettings.DeviceDisplayMode =
                    (DeviceDisplayModeEnum)Enum.Parse(typeof(DeviceDisplayModeEnum), SelectedDeviceDisplayMode);

                // Global state falls back to SymbolTwoLines whenever the sale page settings report
                // no mode.
                _globalState.DeviceDisplayMode = _salePageSettings.DeviceDisplayMode ?? DeviceDisplayModeEnum.SymbolTwoLines;
            }
            else if (e.PropertyName == nameof(SelectedHandedness) && SelectedHandedness != null)
            {
                // Navigation is reset only when the handedness really changes, so rebuilt pages
                // use the new layout.
                if (_globalState.Handedness != SelectedHandedness.Value)
                {
                    _globalState.Handedness = SelectedHandedness.Value;
                    await ResetNavigation();
                }
            }
            else if (e.PropertyName == nameof(SelectedScaleDevice) && SelectedScaleDevice != null)
            {
                // Blank or placeholder selections become an empty name; for example "-" is stored
                // as "", while a real device name is stored unchanged.
                var scale = string.IsNullOrWhiteSpace(SelectedScaleDevice) ||
                            SelectedScaleDevice == NoUsbDeviceSymbol
                    ? string.Empty
                    : SelectedScaleDevice;

                if (_globalState.ScaleDeviceName != scale)
                {
                    _globalState.ScaleDeviceName = scale;
                }
            }
            else if (e.PropertyName == nameof(SelectedDrawerDevice) && SelectedDrawerDevice != null)
            {
                var drawer = string.IsNullOrWhiteSpace(SelectedDrawerDevice) ||
                             SelectedDrawerDevice == NoUsbDeviceSymbol
                    ? string.Empty
                    : SelectedDrawerDevice;

                // Writes only when different, as for the scale, so reselecting the same drawer
                // leaves global state untouched.
                if (_globalState.DrawerDeviceName != drawer)
                {
                    _globalState.DrawerDeviceName = drawer;
                }
            }
            else if (e.PropertyName == nameof(AllowReturningFromSubgroup))
            {
                if (_globalState.AllowReturningFromSubgroup != AllowReturningFromSubgroup)
                {
                    _globalState.AllowReturningFromSubgroup = AllowReturningFromSubgroup;
                }
            }
            else if (e.PropertyName == nameof(VolumeUpDownScanner))
            {
                if (_globalState.VolumeUpDownScanner != VolumeUpDownScanner)
                {
                    _globalState.VolumeUpDownScanner = VolumeUpDownScanner;
                }
            }
            else if (e.PropertyName == nameof(AskCustomerInfo))
            {
                // Unlike its neighbours this branch writes without comparing first.
                _globalState.AskCustomerInfo = AskCustomerInfo;
            }
        }

        /// <summary>
        /// The cache is cleared before the stack reset so pages are built anew instead of being
        /// reused with old settings.
        /// </summary>
        private async Task ResetNavigation()
        {
            _navigationService.ClearCache();
            await _navigationService.ResetNavigationStack();
        }

        private async Task SetTilesFontSize()
        {
            // Zero, negative or unchanged sizes are ignored silently, and the view keeps showing
            // the entered value.
            if (TilesFontSize > 0 && TilesFontSize != _globalState.TilesFontSize)
            {
                _globalState.TilesFontSize = TilesFontSize;
                _navigationService.ClearCache();
                await _navigationService.ResetNavigationStack();
            }
        }

        private void SetReceiptRatio()
        {
            // Keeps the ratio within 10 to 90; for example 5 and 95 are ignored while 50 is
            // stored, and a rejected value stays visible in the view.
            if (ReceiptRatio >= 10 && ReceiptRatio <= 90 && ReceiptRatio != _globalState.ReceiptRatio)
            {
                _globalState.ReceiptRatio = ReceiptRatio;
            }
        }

        private async Task SetTiles()
        {
            // Both dimensions must be present and positive; for example 4 rows and 0 columns
            // changes nothing and does not reset navigation.
            if (TilesColumns.HasValue && TilesColumns.Value > 0 && TilesRows.HasValue && TilesRows.Value > 0)
            {
                // Each dimension goes to global state as a nullable value and to the sale page
                // settings as a plain int.
                _globalState.TileColumns = TilesColumns;
                _salePageSettings.TileColumns = TilesColumns.Value;

                _globalState.TileRows = TilesRows;
                _salePageSettings.TileRows = TilesRows.Value;

                _navigationService.ClearCache();
                await _navigationService.ResetNavigationStack();
            }
        }

        /// <summary>
        /// Returns null when the scale service or device is missing or when any step throws, and
        /// logs the exception in that case.
        /// </summary>
        private async Task<decimal?> GetWeightAsync()
        {
            try
            {
                // Finds the first USB device whose Name equals the stored ScaleDeviceName; an
                // empty stored name matches only a device whose name is also empty.
                var scaleDevice = _scaleDevice ?? (await _usbService.GetUsbDevices())
                    .FirstOrDefault(d => d?.Name == _globalState.ScaleDeviceName);

                return _scaleService == null || scaleDevice == null
                    ? (decimal?)null
                    : await _scaleService.GetWeight(scaleDevice);
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
                return (decimal?)null;
            }
        }

        private async Task<bool> OpenDrawerAsync()
        {
            return await _drawer.OpenDrawer(true);
        }

        private async Task SaveKitchenPrinterAsync()
        {
            // Sets up the kitchen printers before the list below is read, then sends a small test
            // print: the centered word "Test" and an empty line.
            _kitchenService.InitKitchenPrinters();

            var line = new List<PrintLineBase>
            {
                new PrintLineText { Center = new PrintObject { Text = "Test" } },
                new PrintLineEmpty()
            };

            var kitchenPrinters = _kitchenPrinterService.GetPrinters();

            // With no printers the user is told so and nothing is printed.
            if (!kitchenPrinters.Any())
            {
                await _dialogService.MessageTranslated("NoKitchenPrinter");
                return;
            }

            // Each printer gets its own success or failure dialog; an exception on one printer is
            // logged and reported, and the loop goes on to the next.
            foreach (var kitchenPrinter in kitchenPrinters)
            {
                try
                {
                    _kitchenPrinterService.Print(kitchenPrinter, line);
                    await _dialogService.Message(_localizer.Translate("KitchenCheck") + " '" + kitchenPrinter + "'");
                }
                catch (Exception ex)
                {
                    _logService.Exception(this, ex);
                    await _dialogService.Message(_localizer.Translate("KitchenPrintFailed") + " '" + kitchenPrinter + "'");
                }
            }
        }

        private Task SetAuthorizationDataActionAsync()
        {
            return _ekasaService.SetAuthorizationDataAction();
        }

        private Task UpdateFailedReceiptAsync()
        {
            return _ekasaService.UpdateFailedReceipt(ReceiptToUpdate);
        }

        private async Task SendDbToServerCommandAsync()
        {
            // A second call while an upload is running returns here, without touching the backup
            // or the flag.
            if (_sendingDbFile)
            {
                return;
            }

            _sendingDbFile = true;

            try
            {
                // Without Wi-Fi the user must confirm sending over another connection; declining
                // returns, but the finally block still runs.
                if (!_connectionService.CheckWifiConnection()
                    && !await _dialogService.Confirm(_localizer.Translate("WifiNotAvailableSendFileConfirm")))
                {
                    return;
                }

                // The backup produced by the database service is passed straight to the upload
                // call.
                await _syncWebApi.SaveMobileDatbase(_databaseService.Backup(_logService));
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack trace included, in a message dialog.
                await _dialogService.Message(ex.ToString());
            }
            finally
            {
                // Runs on every path, including the early return where no backup was made, and
                // clears the guard so later uploads can start.
                _databaseService.DeleteBackup();
                _sendingDbFile = false;
            }
        }

        private async Task ReinitializeDatabase()
        {
            // After confirmation it logs everyone out, rebuilds the database, clears the sync
            // markers so the next sync begins from nothing, and goes to the home page.
            if (await _dialogService.Confirm(_localizer.Translate("Really?")))
            {
                _globalState.LoggedUser = null;
                _globalState.LoggedUsers.Clear();
                await _databaseService.ReinitializeDatabaseAsync();
                // The markers are reset after the rebuild, so any sync run during
                // ReinitializeDatabaseAsync does not see them zeroed yet.
                _globalState.LastSyncId = 0;
                _globalState.LastSyncDate = null;
                await _navigationService.NavigateAsync<HomeViewModel>();
            }
        }

        public async Task BalanceCorrection()
        {
            // Accepts amounts from 0 to 9999 with two decimals, starting at 0; a cancelled dialog
            // or a missing logged user ends the method without a ticket.
            var result = await _dialogService.GetDecimalInput(_localizer.Translate("EnterAmountForCorrection"),
                                                              defaultValue: 0,
                                                              minimumValue: 0,
                                                              maximumValue: 9999,
                                                              decimals: 2);

            if (!result.Success || _globalState.LoggedUser == null)
            {
                return;
            }

            // Builds a non-fiscal balance deposit ticket attributed to the logged user's id, name
            // and number.
            var ticket = PosTicketBuilder.CreatePosTicket(_globalState,
                                                          TicketTypeEnum.NonFiscalBalanceDeposit,
                                                          _globalState.LoggedUser.Id,
                                                          _globalState.LoggedUser.Name,
                                                          _globalState.LoggedUser.Number);

            // The entered amount becomes the deposit value, with an empty remark, and is the only
            // object this method adds to the ticket.
            var deposit = new PosTicketNonFiscalBalanceDeposit
            {
                Value = result.Value,
                Remark = string.Empty
            };

            ticket.Objects.Add(deposit);

            // With ConfigureAwait(false) the failure message may be shown from a thread other than
            // the caller's; a successful store shows nothing.
            if (!await _posTicketStorage.StorePosTicket(ticket).ConfigureAwait(false))
            {
                await _dialogService.MessageTranslated("OperationFailed");
            }
        }
    }
}
