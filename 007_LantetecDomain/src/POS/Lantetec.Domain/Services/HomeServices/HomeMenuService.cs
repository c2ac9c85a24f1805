/*
 * Builds the home screen's tile menu and the commands behind its tiles. The constructor creates
 * one command per action, and each tile's Definition string equals the name of one of the private
 * command properties. BuildClassicMenu reads global state and solution configuration each time it
 * runs to decide which tiles are added and which hideAccessControl value each gets. Most commands
 * delegate to the home view model, so SetHomeMenuViewModel must be called before any of those
 * commands runs. GetAccessCode gives access codes only for the time clock and settings
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Helpers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;
using QuabeZo.Shared.Validations.Services;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.NavigationMenu;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.ViewModels;
using GallaVel.ViewModels.Development;

namespace Lantetec.Domain.Services.HomeServices
{
    public class HomeMenuService : BaseMenuService
    {
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly IGlobalStateConfig _globalStateConfig;
        private readonly INavigationService _navigationService;
        private readonly IApplicationHandler _applicationHandler;
        private readonly CommandFactory _commandFactory;
        private readonly ReprintService _reprintService;
        private readonly TicketPreviewService _ticketPreviewService;
        private readonly SyncService _syncService;
        private readonly LocationService _locationService;
        /// <summary>
        /// Set only through SetHomeMenuViewModel and not in the constructor. Until that call, any
        /// command that dereferences it throws a NullReferenceException.
        /// </summary>
        private HomeViewModel _homeViewModel;

        /// <summary>
        /// Keys are tile Definition strings, and GetAccessCode looks them up. Only two definitions
        /// map to an access code, and every other definition has none.
        /// </summary>
        private readonly Dictionary<string, PosAccessCodeEnum> _permissions;

        public HomeMenuService(IGlobalState globalState, ILogService logService, ILocalizer localizer, IDialogService dialogService, IGlobalStateConfig globalStateConfig, INavigationService navigationService, IApplicationHandler applicationHandler,
            IMenuConfigurationRepository menuConfigurationRepository, CommandFactory commandFactory, ReprintService reprintService, TicketPreviewService ticketPreviewService, SyncService syncService, LocationService locationService, BarcodeService barcodeService) :
            base(localizer, logService, menuConfigurationRepository, globalState, commandFactory, barcodeService)
        {
            _globalState = globalState;
            _localizer = localizer;
            _dialogService = dialogService;
            _globalStateConfig = globalStateConfig;
            _navigationService = navigationService;
            _applicationHandler = applicationHandler;
            _commandFactory = commandFactory;
            _reprintService = reprintService;
            _ticketPreviewService = ticketPreviewService;
            _syncService = syncService;
            _locationService = locationService;
            _permissions = new Dictionary<string, PosAccessCodeEnum>()
            {
                {"AppTimeClock", PosAccessCodeEnum.TimeClock},
                {"AppSystemConfiguration", PosAccessCodeEnum.Settings}
            };

            AppAbout = commandFactory.CreateCommand<HomeViewModel>("About", async () => { await _navigationService.NavigateAsync<AboutViewModel>(); });
            AppBrowseJournal = commandFactory.CreateCommand<HomeViewModel>("Journal", async () =>
            {
                // A false result from the handler leads to the not-installed message. The same
                // pattern is used for order management and validation-and-boarding.
                if (!await _applicationHandler.OpenJournalAsync())
                {
                    await ShowNotInstalledAppMessage();
                }
            });
            OrderManagement = commandFactory.CreateCommand<HomeViewModel>("OrderManagement", async () =>
            {
                if (!await _applicationHandler.OpenOrderManagementAsync())
                {
                    await ShowNotInstalledAppMessage();
                }
            });

            HealthChecks = commandFactory.CreateCommand<HomeViewModel>("HealthChecks", async () =>
            {
                await _navigationService.ShowModalPage<HealthCheckViewModel>();
            });

            Ekasa = commandFactory.CreateCommand<HomeViewModel>("Development", async () =>
            {
                await _navigationService.NavigateAsync<EkasaViewModel>();
            });

            Test = commandFactory.CreateCommand<HomeViewModel>("Development", async () =>
            {
                await _navigationService.NavigateAsync<TestViewModel>();
            });

            // A chained assignment, so all three properties hold one and the same command
            // instance.
            AppSales = AppSalesQuota = AppSalesBrunssum = commandFactory.CreateCommand<HomeViewModel>("Sale", async () =>
            {
                // With single sign-on off and no user logged in, the command returns silently and
                // the sale screen is not shown.
                if (_globalState.MultiSignOn == MultiSignOnEnum.Off && !_globalState.LoggedUsers.Any())
                {
                    return;
                }

                await _homeViewModel.ShowSale();
            });

            AppSignOn = commandFactory.CreateCommand<HomeViewModel>("Login", async () =>
            {
                // This is the mirror of the sale guard. With single sign-on off and a user already
                // logged in, a second login is ignored, so only one user can be signed on in that
                // mode.
                if (_globalState.MultiSignOn == MultiSignOnEnum.Off && _globalState.LoggedUsers.Any())
                {
                    return;
                }

                await _homeViewModel.LoginAsync();
            });


            AppDeposit = commandFactory.CreateCommand<HomeViewModel>("CashOperations", async () =>
            {
                User user = null;
                // The cash-count mode picks how the user is obtained. SelectUser authenticates a
                // user, SelectFromAll picks from a list, and Off shows a message. Any other mode
                // leaves user null.
                if (_globalState.CashcountMode == CashcountModeEnum.SelectUser)
                {
                    user = await _homeViewModel.AuthUserAsync(false);
                }
                else if (_globalState.CashcountMode == CashcountModeEnum.SelectFromAll)
                {
                    user = await _homeViewModel.SelectUserAsync();
                }
                else if (_globalState.CashcountMode == CashcountModeEnum.Off)
                {
                    await _dialogService.MessageTranslated("CashcountDisabled", "Message", "OK");
                }
                // Navigation happens only when a user was obtained. A cancelled selection or the
                // Off mode skips the cash-count page.
                if (user != null)
                {
                    await _navigationService.NavigateAsync<CashcountViewModel>(x => x.User = user);
                }

                // Runs on every path, including after the Off message or a cancelled selection, so
                // the home view is shown again.
                _homeViewModel.ShowHome();
            });

            AppCalculator = commandFactory.CreateCommand<HomeViewModel>("Calculator", async () => { await _navigationService.ShowModalPage<CalculatorViewModel>(); });
            AppSignOff = commandFactory.CreateCommand<HomeViewModel>("Logout", async () =>
            {
                // The same guard as for sales: logging out is skipped when single sign-on is off
                // and nobody is logged in.
                if (_globalState.MultiSignOn == MultiSignOnEnum.Off && !_globalState.LoggedUsers.Any())
                {
                    return;
                }

                await _homeViewModel.Logout(false);
            });
            AppPrintLastSalesTicket = commandFactory.CreateCommand<HomeViewModel>("ReprintLastSale", async () => { await _reprintService.ReprintLastSale(); });
            TicketPrintPreview = commandFactory.CreateCommand<HomeViewModel>("TicketPrintPreview", async () => { await _ticketPreviewService.TicketPreviewPrinted(); });
            ReprintLastSaleInvoice = commandFactory.CreateCommand<HomeViewModel>("ReprintLastSaleInvoice", async () => { await _reprintService.ReprintLastSaleInvoice(); });

            // One command instance serves all three time clock properties.
            AppTimeClockSignOn = AppTimeClockSignOff = AppTimeClock = commandFactory.CreateCommand<HomeViewModel>("TimeClock", async () =>
            {
                // The permission check runs only after a logged-in user is selected. It tests that
                // user's access with the time clock code converted to its integer string form.
                if (await _homeViewModel.SelectLoggedUser())
                {
                    if (!_globalState.LoggedUser.HasAccess(PosAccessCodeEnum.TimeClock.ToIntString()))
                    {
                        await _dialogService.MessageTranslated("AccessIsDeniedForThisAction", "Message", "OK");
                    }
                    else
                    {
                        await _navigationService.NavigateAsync<TimeRegistrationViewModel>(x => { x.User = _globalState.LoggedUser; });
                    }
                }

                // Runs whether or not a user was selected or access was granted.
                _homeViewModel.ShowHome();
            });

            AppSystemConfiguration = commandFactory.CreateCommand<HomeViewModel>("Settings", async () =>
            {
                if (await _homeViewModel.SelectLoggedUser())
                {
                    // Same flow as the time clock command, but with the settings access code and
                    // the settings page.
                    if (!_globalState.LoggedUser.HasAccess(PosAccessCodeEnum.Settings.ToIntString()))
                    {
                        await _dialogService.MessageTranslated("AccessIsDeniedForThisAction", "Message", "OK");
                    }
                    else
                    {
                        await _navigationService.NavigateAsync<SettingsViewModel>();
                    }
                }

                _homeViewModel.ShowHome();
            });

            ChangeLocation = commandFactory.CreateCommand<HomeViewModel>("ChangeLocation", async () =>
            {
                // The location change is awaited before both refresh calls, so the home view's
                // last info and company info reflect the new location.
                await _locationService.ChangeLocation();
                _homeViewModel.RefreshLastInfo();
                _homeViewModel.RefreshCompanyInfo();
            });

            // The lambda is synchronous and Resync is called without awaiting anything.
            Resync = commandFactory.CreateCommand<HomeViewModel>("Resync", () => { _syncService.Resync(); });
            ValidationAndBoarding = commandFactory.CreateCommand<HomeViewModel>("ValidationAndBoarding", async () =>
            {
                if (!await _applicationHandler.OpenValidationAndBoardingAsync())
                {
                    await ShowNotInstalledAppMessage();
                }
            });

            AppSystemMaintenance = commandFactory.CreateCommand<HomeViewModel>("AppSystemMaintenance", async () =>
            {
                string defaultValue = string.Empty;
                // The default value is an empty string, so the input field starts blank.
                var dialogResult = await _dialogService.GetStringInput("Enter code", "", null, defaultValue, "OK", "Cancel");
                // The diagnostic page opens only when the dialog succeeds and the entered text
                // exactly equals the fixed code string. This is an ordinal, case-sensitive Equals,
                // so extra spaces fail the check.
                if (dialogResult.Success && dialogResult.Value.Equals("26837847"))
                {
                    await _navigationService.ShowModalPage<DiagnosticViewModel>();
                }
            });

            AppExit = commandFactory.CreateCommand<HomeViewModel>("AppSystemMaintenance", async () =>
            {
                // The title, message and both button labels are translated before the confirmation
                // is shown.
                if (await _dialogService.Confirm(_localizer.Translate("ReallyExit"), _localizer.Translate("ClosingApplication"), _localizer.Translate("Ok"), _localizer.Translate("Back")))
                {
                    // Killing the current process ends the app at once, with no further cleanup in
                    // this code.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            });

            AppOpenDrawer = commandFactory.CreateCommand<SaleMenuService>("OpenDrawer", async () => { await _homeViewModel.OpenDrawer(); });
        }

        /// <summary>
        /// Returns the name "Main" to the base menu service.
        /// </summary>
        protected override string MenuName => "Main";
        private ICommand AppAbout { get; }
        private ICommand AppItemInfo { get; }
        private ICommand AppOpenDrawer { get; }
        private ICommand AppBrowseJournal { get; }
        private ICommand OrderManagement { get; }
        private ICommand AppSystemMaintenance { get; }
        private ICommand AppExit { get; }
        private ICommand HealthChecks { get; }
        private ICommand Ekasa { get; }
        private ICommand Test { get; }
        private ICommand AppSales { get; }
        private ICommand AppSalesQuota { get; }
        private ICommand AppSalesBrunssum { get; }

        private ICommand AppSignOn { get; }
        private ICommand AppDeposit { get; }
        private ICommand AppCalculator { get; }
        private ICommand AppSignOff { get; }
        private ICommand AppPrintLastSalesTicket { get; }
        private ICommand TicketPrintPreview { get; }
        private ICommand ReprintLastSaleInvoice { get; }
        private ICommand AppTimeClock { get; }
        private ICommand AppTimeClockSignOn { get; }
        private ICommand AppTimeClockSignOff { get; }
        private ICommand AppSystemConfiguration { get; }
        private ICommand ChangeLocation { get; }
        private ICommand Resync { get; }
        private ICommand ValidationAndBoarding { get; }

        /// <summary>
        /// Tiles appear in the order they are added. Journal, Calculator, HealthChecks,
        /// CashOperations, Resync and About are always added, while others depend on proxy mode,
        /// the Tgi setting and the platform. For example, with Tgi on, on iOS and not in proxy
        /// mode, the list has 14 tiles: Sale, Login, Journal, HealthChecks, CashOperations,
        /// Calculator, TicketPrintPreview, ReprintLastSale, Logout, TimeClock, Settings,
        /// ChangeLocation, Resync and About.
        /// </summary>
        public override IList<TileMenuItem> BuildClassicMenu()
        {
            // The list is rebuilt on every call from the current global state. Login state changes
            // only affect the flags when the menu is built again.
            var menuItems = new List<TileMenuItem>
            {
                AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "Sale",
                    Definition = "AppSales",
                    IconName = "Shopping_basket"
                }, true, hideAccessControl: _globalState.LoggedUsers.Any()),
                AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "Login",
                    Definition = "AppSignOn",
                    IconName = "AccountCircle"
                }, true, hideAccessControl: (_globalState.MultiSignOn == MultiSignOnEnum.Off && _globalState.LoggedUser == null) || _globalState.MultiSignOn != MultiSignOnEnum.Off),
                AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "Journal",
                    Definition = "AppBrowseJournal",
                    IconName = "Format_list_bulleted"
                }, true, hideAccessControl: !_globalState.IsProxy)
            };

            // The order management tile exists only in proxy mode. The Journal tile above is
            // always added, and only its hideAccessControl flag depends on proxy mode.
            if (_globalState.IsProxy)
            {
                menuItems.Add(AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "OrderManagement",
                    Definition = "OrderManagement",
                    IconName = "Book"
                }));
            }

            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "HealthChecks",
                Definition = "HealthChecks",
                IconName = "Healing"
            }, true, hideAccessControl: _globalState.IsProxy));

            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "CashOperations",
                Definition = "AppDeposit",
                IconName = "Attach_money"
            }, true, hideAccessControl: _globalState.CashcountMode != CashcountModeEnum.Off));

            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "Calculator",
                Definition = "AppCalculator",
                IconName = "Attach_money"
            }));
            // TicketPrintPreview is added when Tgi is on, and ReprintLastSaleInvoice further down
            // is added when Tgi is off. So exactly one of the two is present.
            if (_globalStateConfig.SolutionConfig.Tgi)
            {
                menuItems.Add(AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "TicketPrintPreview",
                    Definition = "TicketPrintPreview",
                    IconName = "Info"
                }, true, hideAccessControl: _globalState.LoggedUsers.Any()));
            }
            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "ReprintLastSale",
                Definition = "AppPrintLastSalesTicket",
                IconName = "Print"
            }, true, hideAccessControl: _globalState.LoggedUsers.Any()));
            if (!_globalStateConfig.SolutionConfig.Tgi)
            {
                menuItems.Add(AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "ReprintLastSaleInvoice",
                    Definition = "ReprintLastSaleInvoice",
                    IconName = "Print"
                }));
            }
            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "Logout",
                Definition = "AppSignOff",
                IconName = "Exit_to_app"
            }, true, hideAccessControl: _globalState.LoggedUsers.Any()));

            // TimeClock and Settings pass an access code instead of a hideAccessControl flag.
            // These are the same two codes held in _permissions.
            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "TimeClock",
                Definition = "AppTimeClock",
                IconName = "Timer"
            }, true, PosAccessCodeEnum.TimeClock));

            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "Settings",
                Definition = "AppSystemConfiguration",
                IconName = "Settings"
            }, true, PosAccessCodeEnum.Settings));
            if (_globalStateConfig.SolutionConfig.Tgi)
            {
                menuItems.Add(AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "ChangeLocation",
                    Definition = "ChangeLocation",
                    IconName = "Shop"
                }, true, hideAccessControl: _globalState.CashcountMode != CashcountModeEnum.SelectFromAll));
            }
            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "Resync",
                Definition = "Resync",
                IconName = "Sync"
            }));
            // Validation-and-boarding needs both the Tgi setting and the Android runtime, so on
            // other platforms it is left out even when Tgi is on.
            if (_globalStateConfig.SolutionConfig.Tgi && Device.RuntimePlatform == Device.Android)
            {
                menuItems.Add(AddTile(new MenuButton()
                {
                    Function = ButtonCommand.App,
                    Text = "V_B",
                    Definition = "ValidationAndBoarding",
                    IconName = "Shop"
                }));
            }
            menuItems.Add(AddTile(new MenuButton()
            {
                Function = ButtonCommand.App,
                Text = "About",
                Definition = "AppAbout",
                IconName = "InfoOutline"
            }));

            return menuItems;
        }

        /// <summary>
        /// Stores the view model that most commands call. It must run before those commands
        /// execute, and a later call replaces the reference for all commands, since each lambda
        /// reads the field when it runs.
        /// </summary>
        public void SetHomeMenuViewModel(HomeViewModel homeViewModel)
        {
            _homeViewModel = homeViewModel;
        }

        /// <summary>
        /// Returns null for any definition missing from _permissions. For example, "AppTimeClock"
        /// gives TimeClock, "AppSystemConfiguration" gives Settings, and "AppSales" gives null. The
        /// lookup is case-sensitive because the dictionary uses the default string comparer.
        /// </summary>
        protected override PosAccessCodeEnum? GetAccessCode(string definition)
        {
            if (_permissions.TryGetValue(definition, out var permission))
            {
                return permission;
            }

            return null;
        }

        /// <summary>
        /// Shared by the journal, order management and validation-and-boarding commands when the
        /// external app cannot be opened.
        /// </summary>
        private Task ShowNotInstalledAppMessage()
        {
            return _dialogService.MessageTranslated("AppNotInstalled", "Message", "OK");
        }
    }
}
