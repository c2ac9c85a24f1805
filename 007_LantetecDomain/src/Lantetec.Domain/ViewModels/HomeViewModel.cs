/*
 * Runs the point-of-sale home screen and links the sale, payment, airport-sale, authentication and
 * user-selection view models to shared global state. The constructor wires these view models
 * together. InitializeAsync subscribes to app events, builds the tile menu, hooks the payment and
 * airport callbacks, and then either logs out or starts the API client, theme, data migration,
 * sync and background jobs. The host must call SetSaleAction and SetAuthUserAction before any sale
 * or user flow, because ShowHome, ShowSale, SelectUserAsync and AuthUserAsync invoke those
 * delegates directly. The flags _selectUserRequested and IsPaymentRequested decide whether
 * unhandled app events go to the auth dialog, the sale or the payment view model.
 */
using Alvono.Base.Common.Enums;
using Alvono.Forms;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Base;
using Alvono.Forms.ViewModels.Modal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Flights;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Models.Notifications;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.AirportSale;
using Lantetec.Domain.Services.HomeServices;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.ViewModels.Modal;

namespace Lantetec.Domain.ViewModels
{
	public class HomeViewModel : ViewModelBase, IAppMessageReceiver
	{
		/// <summary>
		/// Mirrors the global Synchronizing flag; it is only written from InitializeAsync and from
		/// the SynchronizationStateChanged handler registered there.
		/// </summary>
		private bool _isSynchronizing;

		private TileMenuSource _tileSource;

		/// <summary>
		/// When true before InitializeAsync runs, initialization ends with Logout(true) and skips
		/// the API setup, theme, migration, sync and background jobs.
		/// </summary>
		private bool _logoutAfterInit;

		private string _posStartInfo;

		private string _shiftInfo;

		private string _companyAndLocationName;

		private string _lastSyncInfo;

		private ObservableCollection<User> _loggedUsers;

		private SaleViewModel _saleViewModel;

		/// <summary>
		/// Lets ShowSale skip user selection; ShowSale always clears it again at the end.
		/// </summary>
		private bool _restoreSale;

		/// <summary>
		/// Guards HandleOnPaymentRequested against a second concurrent payment. While it is true,
		/// Handle routes unclaimed events to PaymentViewModel instead of SaleViewModel.
		/// </summary>
		private bool _isPaymentRequested;

		/// <summary>
		/// Within this class only Handle adds items, and it only adds cash drawer notifications.
		/// </summary>
		private ObservableCollection<PosNotification> _notifications = new ObservableCollection<PosNotification>();

		/// <summary>
		/// Called with true to show the sale screen and false to show home. SetSaleAction also
		/// gives the same delegate to SaleViewModel as its finished action.
		/// </summary>
		private Action<bool> _saleAction;

		/// <summary>
		/// True only while SelectLoggedUser runs, so that Handle diverts unclaimed events to
		/// AuthDialogViewModel.
		/// </summary>
		private bool _selectUserRequested;

		/// <summary>
		/// Invoked with a sign-on mode to bring up the matching dialog; it is set by
		/// SetAuthUserAction.
		/// </summary>
		private Action<MultiSignOnEnum> _authAction;

		public bool IsSynchronizing
		{
			get
			{
				return this._isSynchronizing;
			}
			private set
			{
				// This equality guard, repeated in every setter below, suppresses change
				// notifications when the value is unchanged.
				if (this._isSynchronizing == value)
				{
					return;
				}
				this._isSynchronizing = value;
				this.RaisePropertyChanged("IsSynchronizing");
			}
		}

		public TileMenuSource TileSource
		{
			get
			{
				return this._tileSource;
			}
			private set
			{
				if (Equals(this._tileSource, value))
				{
					return;
				}
				this._tileSource = value;
				this.RaisePropertyChanged("TileSource");
			}
		}

		public ICommand LoginCommand { get; }

		public bool LogoutAfterInit
		{
			get
			{
				return this._logoutAfterInit;
			}
			set
			{
				if (this._logoutAfterInit == value)
				{
					return;
				}
				this._logoutAfterInit = value;
				this.RaisePropertyChanged("LogoutAfterInit");
			}
		}

		public string PosStartInfo
		{
			get
			{
				return this._posStartInfo;
			}
			set
			{
				// Ordinal comparison is culture-independent, so a change that differs only in
				// letter case still counts as a change and is raised.
				if (string.Equals(this._posStartInfo, value, StringComparison.Ordinal))
				{
					return;
				}
				this._posStartInfo = value;
				this.RaisePropertyChanged("PosStartInfo");
			}
		}

		public string ShiftInfo
		{
			get
			{
				return this._shiftInfo;
			}
			set
			{
				if (string.Equals(this._shiftInfo, value, StringComparison.Ordinal))
				{
					return;
				}
				this._shiftInfo = value;
				this.RaisePropertyChanged("ShiftInfo");
			}
		}

		public string CompanyAndLocationName
		{
			get
			{
				return this._companyAndLocationName;
			}
			set
			{
				if (string.Equals(this._companyAndLocationName, value, StringComparison.Ordinal))
				{
					return;
				}
				this._companyAndLocationName = value;
				this.RaisePropertyChanged("CompanyAndLocationName");
			}
		}

		public string LastSyncInfo
		{
			get
			{
				return this._lastSyncInfo;
			}
			set
			{
				if (string.Equals(this._lastSyncInfo, value, StringComparison.Ordinal))
				{
					return;
				}
				this._lastSyncInfo = value;
				this.RaisePropertyChanged("LastSyncInfo");
			}
		}

		public ObservableCollection<User> LoggedUsers
		{
			get
			{
				return this._loggedUsers;
			}
			private set
			{
				// ObservableCollection does not override Equals, so this is a reference check.
				// Each refresh builds a new collection, so the notification always fires even when
				// the users are the same.
				if (Equals(LoggedUsers, value))
				{
					return;
				}
				this._loggedUsers = value;
				this.RaisePropertyChanged("LoggedUsers");
			}
		}

		public SaleViewModel SaleViewModel
		{
			get
			{
				return this._saleViewModel;
			}
			private set
			{
				if (Equals(this._saleViewModel, value))
				{
					return;
				}
				this._saleViewModel = value;
				this.RaisePropertyChanged("SaleViewModel");
			}
		}

		/// <summary>
		/// Injected once. Its LoggedUser is kept in step with global state by the handler set up in
		/// the constructor.
		/// </summary>
		public PaymentViewModel PaymentViewModel { get; }

		public AirportSaleViewModel AirportSaleViewModel { get; }

		public AuthDialogViewModel AuthDialogViewModel { get; }

		public SelectDialogViewModel<User> UserDialogViewModel { get; }

		public ObservableCollection<PosNotification> Notifications
		{
			get
			{
				return this._notifications;
			}
			set
			{
				if (Equals(Notifications, value))
				{
					return;
				}
				this._notifications = value;
				this.RaisePropertyChanged("Notifications");
			}
		}

		public bool RestoreSale
		{
			get
			{
				return this._restoreSale;
			}
			set
			{
				if (this._restoreSale == value)
				{
					return;
				}
				this._restoreSale = value;
				this.RaisePropertyChanged("RestoreSale");
			}
		}

		public bool IsPaymentRequested
		{
			get
			{
				return this._isPaymentRequested;
			}
			set
			{
				if (this._isPaymentRequested == value)
				{
					return;
				}
				this._isPaymentRequested = value;
				this.RaisePropertyChanged("IsPaymentRequested");
			}
		}

		/// <summary>
		/// Stores the services and builds the child dialog view models. It also registers this
		/// instance with the home menu service and registers the action handlers, all before
		/// InitializeAsync runs.
		/// </summary>
		public HomeViewModel(ILogService logService, ILocalizer localizer, IDialogService dialogService, ISecondDisplayService secondDisplayService, IDependencyBuilder dependencyBuilder, IBackgroundJobManager backgroundJobManager, IThemeProvider themeProvider, SaleMenuService saleMenuService, FlightService flightService, BosApiService bosApiService, INavigationService navigationService, IAppMessageService messageService, SyncService syncService, ParkingService parkingService, IGlobalState globalState, HomeMenuService homeMenuService, LogoutService logoutService, CommandFactory commandFactory, BarcodeService barcodeService, IPosTicketRecordRepository posTicketRecordRepository, IOldPosticketRecordRepository oldPosticketRecordRepository, IOldPosTicketProcessorStateRepository oldPosTicketProcessorStateRepository, IPosTicketProcessorStateRepository posTicketProcessorStateRepository, IParametersRepository parametersRepository, IUserRepository userRepository, IRepository<Airport> airportRepository, SaleViewModel saleViewModel, PaymentViewModel paymentViewModel, AirportMenuService airportMenuService, DrawerService drawerService)
		{
			this._logService = logService;
			this._localizer = localizer;
			this._dialogService = dialogService;
			this._secondDisplayService = secondDisplayService;
			this._dependencyBuilder = dependencyBuilder;
			this._backgroundJobManager = backgroundJobManager;
			this._themeProvider = themeProvider;
			this._saleMenuService = saleMenuService;
			this._bosApiService = bosApiService;
			this._navigationService = navigationService;
			this._messageService = messageService;
			this._syncService = syncService;
			this._globalState = globalState;
			this._homeMenuService = homeMenuService;
			this._logoutService = logoutService;
			this._posTicketRecordRepository = posTicketRecordRepository;
			this._oldPosticketRecordRepository = oldPosticketRecordRepository;
			this._oldPosTicketProcessorStateRepository = oldPosTicketProcessorStateRepository;
			this._posTicketProcessorStateRepository = posTicketProcessorStateRepository;
			this._parametersRepository = parametersRepository;
			this._drawerService = drawerService;
			this.SaleViewModel = saleViewModel;
			// Copies the current user once; the PropertyChanged handler below relays later
			// changes.
			this.SaleViewModel.LoggedUser = globalState.LoggedUser;
			this.PaymentViewModel = paymentViewModel;
			this.PaymentViewModel.LoggedUser = globalState.LoggedUser;
			// Receives the same saleViewModel instance, so airport results and barcode processing
			// act on this screen's sale.
			this.AirportSaleViewModel = new AirportSaleViewModel(localizer, globalState, logService, airportRepository, airportMenuService, flightService, saleViewModel, parkingService, barcodeService);
			this.AuthDialogViewModel = new AuthDialogViewModel(localizer, userRepository, globalState, messageService);
			this.UserDialogViewModel = new SelectDialogViewModel<User>(this._localizer);
			// Navigates to the login page, whereas LoginAsync shows it as a modal and refreshes
			// the home state afterwards.
			this.LoginCommand = commandFactory.CreateCommand<HomeViewModel>("Login", async delegate()
			{
				await navigationService.NavigateAsync<LoginViewModel>(null);
			}, null, null);
			globalState.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
			{
				// Only LoggedUser changes are relayed; other global state changes are ignored
				// here.
				if (e.PropertyName.Equals("LoggedUser"))
				{
					this.PaymentViewModel.LoggedUser = this._globalState.LoggedUser;
					this.SaleViewModel.LoggedUser = this._globalState.LoggedUser;
				}
			};
			homeMenuService.SetHomeMenuViewModel(this);
			SetupActionHandler(this._dependencyBuilder);
		}

		/// <summary>
		/// Any exception is logged and swallowed, and the steps after the failing one are skipped.
		/// </summary>
		public override async Task InitializeAsync()
		{
			try
			{
				// Only these four events reach Handle. ResetHome and Notification are handled
				// there; BarcodeScanned and SendKeyDown fall through to the default routing.
				this._messageService.Subscribe(this, new List<AppEvent>
				{
					AppEvent.ResetHome,
					AppEvent.BarcodeScanned,
					AppEvent.SendKeyDown,
					AppEvent.Notification
				});
				// Takes a snapshot of the global user list. It is rebuilt only by Logout,
				// LoginAsync or a ResetHome event.
				this.LoggedUsers = new ObservableCollection<User>(this._globalState.LoggedUsers);
				this.TileSource = new TileGroupSource(this._homeMenuService.Build());
				// The logo page on the second display is shown only when a user is already logged
				// in.
				if (this._globalState.LoggedUser != null)
				{
					await this._secondDisplayService.ShowLogoPage();
				}
				await this._saleMenuService.LoadGroupsAsync();
				this.SaleViewModel.PaymentRequested += HandleOnPaymentRequested;
				// Makes the airport sale view model the barcode processor for the sale before it
				// is initialized.
				this.SaleViewModel.SetuBarcodeProcessor(this.AirportSaleViewModel);
				await this.AirportSaleViewModel.InitializeAsync();
				this.AirportSaleViewModel.AddAirportFinishedAction(HandleOnAirportFinished);
				// A pending logout replaces the whole startup sequence below.
				if (this.LogoutAfterInit)
				{
					await this.Logout(true);
				}
				else
				{
					// The HTTP client must exist before SetupHeadersAsync adds headers to it.
					this._bosApiService.InitializeHttpClient(this._globalState);
					await this._bosApiService.SetupHeadersAsync(this._globalState);
					this.IsSynchronizing = this._globalState.Synchronizing;
					// Keeps IsSynchronizing and the last-sync text current on every sync progress
					// change.
					this._globalState.SynchronizationStateChanged += delegate(object sender, SyncProgress args)
					{
						this.IsSynchronizing = this._globalState.Synchronizing;
						this.RefreshLastInfo();
					};
					// The theme changes only while it is still the default. Ticketing POS
					// installations get the Lantetec brand and all others get the company's own
					// brand.
					if (this._themeProvider.Brand == BrandEnum.Default)
					{
						BrandEnum brand = this._globalState.SolutionConfig.IsTicketingPOS ? BrandEnum.Lantetec : this._globalState.CompanyBrand;
						await this._themeProvider.ChangeThemeAsync(brand);
					}
					// Migration finishes before sync is scheduled and before the background jobs
					// start.
					this.MigratePosTickets();
					this._syncService.Schedule();
					this._syncService.Sync();
					this._backgroundJobManager.StartJob("IPosTicketProcessService");
					this._backgroundJobManager.StartJob("ITicketBarcodeRangeService");
					this._backgroundJobManager.StartJob("ITransactionCleanupService");
					// Runs later on the UI thread, outside the surrounding try block, so it needs
					// its own catch to log failures.
					base.BeginInvokeOnMainThread(delegate()
					{
						try
						{
							this.PosStartInfo = string.Format(this._localizer.Translate("PosStartInfo"), GlobalConstants.FormatDateTime(this._globalState.StartTime));
							this.RefreshShiftInfo();
							this.RefreshCompanyInfo();
							this.RefreshLastInfo();
						}
						catch (Exception value)
						{
							this._logService.Exception<HomeViewModel>(value, false, "InitializeAsync", "", default(ValueTuple<string, string>));
						}
					});
				}
			}
			catch (Exception value2)
			{
				this._logService.Exception<HomeViewModel>(value2, false, "InitializeAsync", "", default(ValueTuple<string, string>));
			}
		}

		/// <summary>
		/// Copies records from the old stores into each new store only while the new store is
		/// empty. After the first successful run, repeated calls add nothing.
		/// </summary>
		private void MigratePosTickets()
		{
			if (!this._posTicketRecordRepository.Any())
			{
				IReadOnlyList<PosTicketRecord> all = this._oldPosticketRecordRepository.GetAll();
				this._posTicketRecordRepository.AddList(all);
			}
			if (!this._posTicketProcessorStateRepository.Any())
			{
				IReadOnlyList<PosTicketProcessorState> all2 = this._oldPosTicketProcessorStateRepository.GetAll();
				this._posTicketProcessorStateRepository.AddList(all2);
			}
			if (!this._parametersRepository.Any())
			{
				string text;
				// Four known environment names map to fixed dotted lowercase keys. Any other name
				// is lowercased, for example "QA_Main" becomes "qa_main", and a null environment
				// stays null.
				switch (this._globalState.Environment)
				{
				case "TGI_Acceptance":
					text = "tgi.acceptance";
					break;
				case "TGI_Dev":
					text = "tgi.dev";
					break;
				case "TGI_Prod":
					text = "tgi.prod";
					break;
				case "TGI_Test":
					text = "tgi.test";
					break;
				default:
				{
					string environment = this._globalState.Environment;
					text = ((environment != null) ? environment.ToLower() : null);
					break;
				}
				}
				string environment2 = text;
				// Writes a single Parameters row that pairs the company id with the mapped
				// environment key.
				this._parametersRepository.Add(new Parameters
				{
					CompanyId = this._globalState.CompanyId,
					Environment = environment2
				});
			}
		}

		/// <summary>
		/// Shows "NotSynced" when no sync date exists. A sync that happened today shows only the
		/// time, for example 14:05; an earlier sync shows the date and time. The exact formats come
		/// from GlobalConstants.
		/// </summary>
		public void RefreshLastInfo()
		{
			string text = this._localizer.Translate("NotSynced");
			if (this._globalState.LastSyncDate != null)
			{
				text = this._localizer.Translate("SynchronizedAt") + ": " + ((this._globalState.LastSyncDate.Value.Date == DateTime.Now.Date) ? GlobalConstants.FormatTime(this._globalState.LastSyncDate.Value) : GlobalConstants.FormatDateTime(this._globalState.LastSyncDate.Value));
			}
			if (this.LastSyncInfo != text)
			{
				this.LastSyncInfo = text;
			}
		}

		/// <summary>
		/// Uses the same rule as RefreshLastInfo: the time alone for a shift started today, and the
		/// date and time otherwise. The ShiftInfo template receives the shift id as argument 0 and
		/// the start as argument 1, and the text is empty when no shift has started.
		/// </summary>
		private void RefreshShiftInfo()
		{
			if (this._globalState.ShiftStart != null)
			{
				string arg = (DateTime.Now.Date == this._globalState.ShiftStart.Value.Date) ? GlobalConstants.FormatTime(this._globalState.ShiftStart.Value) : GlobalConstants.FormatDateTime(this._globalState.ShiftStart.Value);
				this.ShiftInfo = string.Format(this._localizer.Translate("ShiftInfo"), this._globalState.ShiftId, arg);
				return;
			}
			this.ShiftInfo = string.Empty;
		}

		public void RefreshCompanyInfo()
		{
			// A null location name falls back to the translated "Unknown", producing for example
			// "Company - Unknown".
			this.CompanyAndLocationName = this._globalState.CompanyName + " - " + (((this._globalState == null) ? null : this._globalState.LocationName) ?? this._localizer.Translate("Unknown"));
		}

		/// <summary>
		/// For a disabled account, the user is told first and then the current LoggedUser is logged
		/// out specifically; otherwise the parameterless logout is used. Either way, the tiles and
		/// user list are rebuilt and the home screen is shown.
		/// </summary>
		public async Task Logout(bool accountWasDisabled = false)
		{
			if (accountWasDisabled)
			{
				await this._dialogService.Message(this._localizer.Translate("YourAccountWasDisabledLogOff"), "", "");
				await this._logoutService.LogoutAsync(this._globalState.LoggedUser);
			}
			else
			{
				await this._logoutService.LogoutAsync();
			}
			this.TileSource = new TileGroupSource(this._homeMenuService.Build());
			this.LoggedUsers = new ObservableCollection<User>(this._globalState.LoggedUsers);
			this.ShowHome();
		}

		/// <summary>
		/// Refreshes tiles, users and the second display only when the modal login reports success;
		/// a cancelled login changes nothing.
		/// </summary>
		public async Task LoginAsync()
		{
			LoginViewModel loginViewModel = await this._navigationService.ShowModalPage<LoginViewModel>(null);
			if (loginViewModel.DialogResultSuccess)
			{
				this.TileSource = new TileGroupSource(this._homeMenuService.Build());
				this.LoggedUsers = new ObservableCollection<User>(this._globalState.LoggedUsers);
				this.ShowHome();
				await this._secondDisplayService.ShowLogoPage();
			}
		}

		public async Task ShowNotificationsAsync()
		{
			// Joins every notification message with a newline into one dialog text.
			string message = string.Join("\n", from x in this.Notifications
			select x.Message);
			await this._dialogService.Message(message, "Notifications", "");
		}

		/// <summary>
		/// Shows a progress message for about 300 ms and then opens the sale. ShowSale skips user
		/// selection only if RestoreSale was set beforehand.
		/// </summary>
		public async Task RestoreSaleAsync()
		{
			await this._navigationService.ShowProgressDialog(false, new MessagePopupDialogViewModel(this._localizer)
			{
				Message = this._localizer.Translate("RestoringSale")
			});
			await Task.Delay(300);
			await this._navigationService.HideProgressDialog();
			await this.ShowSale();
		}

		/// <summary>
		/// The sale opens only if RestoreSale is set or a user is selected; otherwise the home
		/// screen is shown. The screen switches before SaleViewModel.InitializeAsync runs.
		/// </summary>
		public async Task ShowSale()
		{
			bool success = this.RestoreSale;
			if (!success)
			{
				success = await this.SelectLoggedUser();
			}
			bool flag = success;
			if (flag)
			{
				this._saleAction(true);
				await this.SaleViewModel.InitializeAsync();
			}
			else
			{
				this.ShowHome();
			}
			// Cleared on both paths, so one restore request affects only a single ShowSale call.
			this.RestoreSale = false;
		}

		public async Task OpenDrawer()
		{
			await this._drawerService.OpenDrawer(true);
		}

		public void ShowHome()
		{
			this._saleAction(false);
		}

		/// <summary>
		/// The same delegate serves both this screen's navigation and the sale's finished callback.
		/// </summary>
		public void SetSaleAction(Action<bool> saleAction)
		{
			this._saleAction = saleAction;
			this.SaleViewModel.SetSaleFinishedAction(saleAction);
		}

		public void SetAuthUserAction(Action<MultiSignOnEnum> authAction)
		{
			this._authAction = authAction;
		}

		/// <summary>
		/// Applies the airport result to the sale only on success. The airport panel is hidden and
		/// the airport state reset in every case.
		/// </summary>
		private void HandleOnAirportFinished(bool success)
		{
			if (success)
			{
				this.SaleViewModel.FinishAirportSale(this.AirportSaleViewModel.Result);
			}
			this.SaleViewModel.IsAirportVisible = false;
			this.AirportSaleViewModel.Reset();
		}

		/// <summary>
		/// An async void event handler, so exceptions are caught and logged here rather than
		/// escaping to the caller. The flag drops repeated requests while one payment is in
		/// progress, and the finally block releases it even after a failure.
		/// </summary>
		private async void HandleOnPaymentRequested(object sender, EventArgs e)
		{
			if (!this.IsPaymentRequested)
			{
				this.IsPaymentRequested = true;
				try
				{
					if (await this.SaleViewModel.BeforePay())
					{
						await this.SaleViewModel.Pay(this.PaymentViewModel);
					}
				}
				catch (Exception value)
				{
					this._logService.Exception<HomeViewModel>(value, false, "HandleOnPaymentRequested", "", default(ValueTuple<string, string>));
				}
				finally
				{
					this.IsPaymentRequested = false;
				}
			}
		}

		/// <summary>
		/// Chooses a user according to the sign-on mode. NoSignOn takes the first logged user, or
		/// none if the list is empty. AuthenticateOnSale asks for credentials and checks the user
		/// is logged in. MultipleLogin shows a message when nobody is signed in and otherwise
		/// offers a picker. Any other mode selects nobody. A selected user becomes the global
		/// LoggedUser, which the constructor's handler passes on to the sale and payment view
		/// models.
		/// </summary>
		public async Task<bool> SelectLoggedUser()
		{
			User selectedUser = null;
			this._selectUserRequested = true;
			if (this._globalState.MultiSignOn == MultiSignOnEnum.NoSignOn)
			{
				selectedUser = this._globalState.LoggedUsers.FirstOrDefault<User>();
			}
			else if (this._globalState.MultiSignOn == MultiSignOnEnum.AuthenticateOnSale)
			{
				selectedUser = await this.AuthUserAsync(true);
			}
			else if (this._globalState.MultiSignOn == MultiSignOnEnum.MultipleLogin)
			{
				if (!this._globalState.LoggedUsers.Any<User>())
				{
					await this._dialogService.MessageTranslated("NoUserSignedIn", "Message", "OK");
				}
				else
				{
					selectedUser = await this.SelectUserAsync();
				}
			}
			if (selectedUser != null)
			{
				this._globalState.LoggedUser = selectedUser;
			}
			this._selectUserRequested = false;
			return selectedUser != null;
		}

		/// <summary>
		/// Returns null when no user is logged in, or when the picker or auth dialog is cancelled.
		/// </summary>
		public async Task<User> SelectUserAsync()
		{
			if (this._globalState.MultiSignOn == MultiSignOnEnum.NoSignOn)
			{
				return this._globalState.LoggedUsers.FirstOrDefault<User>();
			}
			if (!this._globalState.LoggedUsers.Any<User>())
			{
				await this._dialogService.MessageTranslated("NoLoggedUser", "Message", "OK");
				return null;
			}
			User result;
			// Brings up the dialog for the current mode before the matching view model is awaited.
			this._authAction(this._globalState.MultiSignOn);
			if (this._globalState.MultiSignOn == MultiSignOnEnum.MultipleLogin)
			{
				this.UserDialogViewModel.SetItems(this._globalState.LoggedUsers);
				await this.UserDialogViewModel.InitializeAsync();
				if (await this.UserDialogViewModel.WaitForResultAsync<User>())
				{
					result = this.UserDialogViewModel.Selected;
				}
				else
				{
					result = null;
				}
			}
			else
			{
				// Modes other than MultipleLogin authenticate without requiring the user to be
				// logged in already.
				User user = await this.AuthUserAsync(false);
				result = ((user != null) ? user : null);
			}
			return result;
		}

		/// <summary>
		/// The auth dialog is always shown with the AuthenticateOnSale mode, whatever the global
		/// mode is. The result is the dialog's user on success and null on cancel.
		/// </summary>
		public async Task<User> AuthUserAsync(bool checkLoggedUser)
		{
			this.AuthDialogViewModel.CheckUserIsLoggedIn = checkLoggedUser;
			await this.AuthDialogViewModel.InitializeAsync();
			this._authAction(MultiSignOnEnum.AuthenticateOnSale);
			User result;
			if (await this.AuthDialogViewModel.WaitForResultAsync())
			{
				result = this.AuthDialogViewModel.User;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Handles ResetHome and cash drawer notifications directly and routes every other event to
		/// whichever view model currently owns input.
		/// </summary>
		public void Handle(AppEvent appMessage, object data)
		{
			switch (appMessage)
			{
			case AppEvent.ResetHome:
				this.LoggedUsers = new ObservableCollection<User>(this._globalState.LoggedUsers);
				this.TileSource = new TileGroupSource(this._homeMenuService.Build());
				this.RefreshShiftInfo();
				break;
			case AppEvent.Notification:
			{
				CashDrawerNotification cashDrawerNotification = data as CashDrawerNotification;
				if (cashDrawerNotification != null)
				{
					IEnumerable<CashDrawerNotification> enumerable = this.Notifications.Where((PosNotification x) => x is CashDrawerNotification).Cast<CashDrawerNotification>();
					// Opening the drawer clears every cash drawer notification. The query is
					// materialized with ToList first, because removing items while enumerating the
					// live collection would throw.
					if (cashDrawerNotification.IsOpened)
					{
						foreach (CashDrawerNotification o in enumerable.ToList())
						{
							this.Notifications.Remove(o);
						}
					}
					else
					{
						// A closed-drawer notice replaces an existing one in place or is added if
						// none exists, so this branch keeps at most one.
						CashDrawerNotification cashDrawerNotification2 = enumerable.FirstOrDefault((CashDrawerNotification x) => !x.IsOpened);
						if (cashDrawerNotification2 == null)
						{
							this.Notifications.Add(cashDrawerNotification);
						}
						else
						{
							this.Notifications[this.Notifications.IndexOf(cashDrawerNotification2)] = cashDrawerNotification;
						}
					}
				}
				break;
			}
			default:
				// Routing priority: the auth dialog during user selection, then the sale when no
				// payment is in progress, and otherwise the payment view model.
				if (this._selectUserRequested)
				{
					this.AuthDialogViewModel.Handle(appMessage, data);
				}
				else if (!this.IsPaymentRequested)
				{
					SaleViewModel saleViewModel = this.SaleViewModel;
					if (saleViewModel != null)
					{
						saleViewModel.Handle(appMessage, data);
					}
				}
				else
				{
					PaymentViewModel paymentViewModel = this.PaymentViewModel;
					if (paymentViewModel != null)
					{
						paymentViewModel.Handle(appMessage, data);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Registers the action handlers resolved from the container in this order. The three
		/// Srv4Pos and reprint-limit handlers are added only for Xambience fiscalization, and
		/// StoreAndPrint is always registered last.
		/// </summary>
		private void SetupActionHandler(IDependencyBuilder builder)
		{
			IGlobalStateConfig globalStateConfig = builder.Resolve<IGlobalStateConfig>();
			IGlobalState globalState = builder.Resolve<IGlobalState>();
			globalStateConfig.GetDefaultValue<bool>("Ekasa", false);
			IActionHandlerManager actionHandlerManager = builder.Resolve<IActionHandlerManager>();
			actionHandlerManager.Register(builder.Resolve<DeviceInfoActionHandler>());
			actionHandlerManager.Register(builder.Resolve<RefundInfoActionHandler>());
			actionHandlerManager.Register(builder.Resolve<FunTaxActionHandler>());
			actionHandlerManager.Register(builder.Resolve<TicketingConfirmCapacityActionHandler>());
			if (globalState.FiscalizationType == FiscalizationType.Xambience)
			{
				actionHandlerManager.Register(builder.Resolve<Srv4PosRegisterActionHandler>());
				actionHandlerManager.Register(builder.Resolve<Srv4PosFiscalizationActionHandler>());
				actionHandlerManager.Register(builder.Resolve<LimitReprintTo1ActionHandler>());
			}
			actionHandlerManager.Register(builder.Resolve<StoreAndPrintActionHandler>());
		}

		/// <summary>
		/// All fields below are assigned once in the constructor and never replaced.
		/// </summary>
		private readonly ILogService _logService;

		private readonly ILocalizer _localizer;

		private readonly IDialogService _dialogService;

		private readonly ISecondDisplayService _secondDisplayService;

		private readonly IDependencyBuilder _dependencyBuilder;

		private readonly IBackgroundJobManager _backgroundJobManager;

		private readonly IThemeProvider _themeProvider;

		private readonly SaleMenuService _saleMenuService;

		private readonly BosApiService _bosApiService;

		private readonly INavigationService _navigationService;

		private readonly IAppMessageService _messageService;

		private readonly SyncService _syncService;

		/// <summary>
		/// The shared source for logged users, sign-on mode, shift, sync and company data read
		/// throughout this class.
		/// </summary>
		private readonly IGlobalState _globalState;

		private readonly HomeMenuService _homeMenuService;

		private readonly LogoutService _logoutService;

		private readonly IPosTicketRecordRepository _posTicketRecordRepository;

		private readonly IOldPosticketRecordRepository _oldPosticketRecordRepository;

		private readonly IOldPosTicketProcessorStateRepository _oldPosTicketProcessorStateRepository;

		private readonly IPosTicketProcessorStateRepository _posTicketProcessorStateRepository;

		private readonly IParametersRepository _parametersRepository;

		/// <summary>
		/// Used only by OpenDrawer.
		/// </summary>
		private readonly DrawerService _drawerService;
	}
}
