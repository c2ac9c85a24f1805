/*
 * Drives a PIN-code login dialog. InitializeAsync builds LastSyncInfo from the global sync state,
 * subscribes to barcode-scan messages and clears Message. A scanned value arrives through Handle
 * and becomes PinCode. LoginCommand sends PinCode to LoginService and closes the dialog with true
 * only when the service returns null. RouteToMainCommand closes the dialog with false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Common.Enums;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.ViewModels
{
	public class LoginViewModel : InputDialogViewModel<object>, IAppMessageReceiver
	{
		private readonly IGlobalState _globalState;
		private readonly INavigationService _navigationService;
		private readonly LoginService _loginService;
		private readonly IAppMessageService _appMessageService;

		private string pinCode;
		private string message;
		private string lastSyncInfo;

		public LoginViewModel(IGlobalState globalState, ILocalizer localizer, INavigationService navigationService, CommandFactory commandFactory, LoginService loginService, IAppMessageService appMessageService) : base(localizer)
		{
			_globalState = globalState;
			_localizer = localizer;
			_navigationService = navigationService;
			_loginService = loginService;
			_appMessageService = appMessageService;

			LoginCommand = commandFactory.CreateCommand<LoginViewModel>("Login", async () => await LoginAsync());
			RouteToMainCommand = commandFactory.CreateCommand<LoginViewModel>("Close", () => Close(false));
		}

		public string PinCode
		{
			get => pinCode;
			set
			{
				if (string.Equals(pinCode, value, StringComparison.Ordinal))
				{
					return;
				}

				pinCode = value;
				RaisePropertyChanged("PinCode");
			}
		}

		public string Message
		{
			get => message;
			set
			{
				if (string.Equals(message, value, StringComparison.Ordinal))
				{
					return;
				}

				message = value;
				RaisePropertyChanged("Message");
			}
		}

		public ICommand LoginCommand { get; }

		public ICommand RouteToMainCommand { get; }

		public string LastSyncInfo
		{
			get => lastSyncInfo;
			set
			{
				if (string.Equals(lastSyncInfo, value, StringComparison.Ordinal))
				{
					return;
				}

				lastSyncInfo = value;
				RaisePropertyChanged("LastSyncInfo");
			}
		}

		public override Task InitializeAsync()
		{
			RefreshInfo();
			_appMessageService.Subscribe(this, new List<AppEvent>() { AppEvent.BarcodeScanned });

			Message = string.Empty;
			return Task.CompletedTask;
		}

		private void RefreshInfo()
		{
			// With no sync date this is the localized "NotSynchronized" text. Otherwise it is the
			// localized "Synchronized" text, a colon and the formatted date.
			LastSyncInfo = !_globalState.LastSyncDate.HasValue ? _localizer.Translate("NotSynchronized") : _localizer.Translate("Synchronized") + ": " + GlobalConstants.FormatDateTime(_globalState.LastSyncDate.Value);
			// The sync id is always appended in parentheses, so an id of 42 adds " (42)".
			LastSyncInfo += string.Format(" ({0})", (object)_globalState.LastSyncId);
		}

		private async Task LoginAsync()
		{
			// An empty string is not null, so a returned empty string also keeps the dialog open,
			// showing a blank message.
			Message = await _loginService.LoginAsync(PinCode);

			//dakle, ako je login uspesan, poruka je null 
			if (Message == null)
			{
				Message = string.Empty;
				Close(true);
			}
		}
		public void Handle(AppEvent appMessage, object data)
		{
			// Handle does not check which event arrived, and data that is not a string sets
			// PinCode to null.
			PinCode = data as string;
		}
	}
}
