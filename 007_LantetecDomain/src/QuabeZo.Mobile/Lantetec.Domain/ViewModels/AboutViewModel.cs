/*
 * Backs an about screen that shows app, device, user and environment details from the global state
 * and offers commands to open a web page, start a phone call, compose an email and end the app.
 * The constructor copies most values once, so later global state changes don't reach those
 * properties, while DeviceInfo and EftProvider read the state again on each get. The phone and
 * email commands go through OpenUri, which shows any failure in a dialog instead of letting it
 * escape the command.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Input;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Base;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        private IDialogService _dialogService;
        private IGlobalState _globalState;
        private readonly ILocalizer _localizer;

        public AboutViewModel(IDialogService dialogService, IAppInfo appInfo, IGlobalState globalState,
            ILocalizer localizer, INavigationService navigationService, Alvono.Forms.CommandFactory commandFactory)
            : base()
        {
            _dialogService = dialogService;
            _globalState = globalState;
            _localizer = localizer;

            // Calls the launcher directly without awaiting it, so this command doesn't pass
            // through OpenUri's error dialog.
            OpenAlvonoWebCommand = new Command(() => { Launcher.OpenAsync(new Uri("http://www.vendor.example")); });

            var phoneNumber = "+310000000000";
            // The number is built into a tel: URI, which the platform launcher hands to the phone
            // app.
            CallPhoneCommand = commandFactory.CreateCommand<AboutViewModel>(nameof(CallPhoneCommand),
                async () => await OpenUri($"tel:{phoneNumber}"));

            var address = "info@vendor.example";
            SendEmailCommand = commandFactory.CreateCommand<AboutViewModel>(nameof(SendEmailCommand),
                async () => await OpenUri($"mailto:{address}"));

            Version = appInfo.GetVersion();
            SyncType = _globalState.SyncType.ToString();
            // Falls back to the translated "NotLogged" text when no user is logged in, so the
            // value is never null from a missing user.
            UserName = _globalState.LoggedUser?.Name ?? _localizer.Translate("NotLogged");

            SelectedLanguageCode = _globalState.SelectedLanguageCode;

            LogUrl = _globalState.LogUrl;
            WebUrl = _globalState.WebUrl;
            Environment = _globalState.Environment;
            DeviceName = _globalState.DeviceName;
            DeviceNumber = _globalState.DeviceNumber;

            // The command factory gets "Exit" as its name here rather than the property name.
            ShutDownCommand = commandFactory.CreateCommand<AboutViewModel>("Exit", async () =>
            {
                // The title is empty and the buttons are the plain "Yes" and "No"; the process is
                // killed only when the user confirms.
                if (await dialogService.Confirm(_localizer.Translate("ReallyExit"), "",
                    "Yes", "No"))
                {
                    // Close app
                    Process.GetCurrentProcess().Kill();
                }
            });
        }

        /// <summary>
        /// Both a malformed string, which makes the Uri constructor throw, and a launcher failure
        /// land in the catch and are shown through the dialog service, so the awaiting command
        /// never sees an exception.
        /// </summary>
        private async System.Threading.Tasks.Task OpenUri(string uriString)
        {
            try
            {
                await Launcher.OpenAsync(new Uri(uriString));
            }
            catch (Exception exception)
            {
                await _dialogService.Exception(exception, false);
            }
        }

        /// <summary>
        /// JsonIgnore keeps the command objects out of Newtonsoft.Json serialization of this view
        /// model.
        /// </summary>
        [JsonIgnore]
        public ICommand OpenRetailsoftWebCommand { get; }

        [JsonIgnore]
        public ICommand OpenAlvonoWebCommand { get; }

        [JsonIgnore]
        public ICommand CallPhoneCommand { get; }

        [JsonIgnore]
        public ICommand SendEmailCommand { get; }

        public ICommand ShutDownCommand { get; }

        public string Version { get; }


        public string DeviceInfo
        {
            get
            {
                // For the fiscalization type checked here, the text is a fixed prefix followed by
                // the device name, e.g. a name of "X1" gives "SE model name: SEX1"; the device
                // number is left out.
                if (_globalState.FiscalizationType == FiscalizationType.AlvonoSe)
                {
                    var seModelInfo = new StringBuilder();
                    seModelInfo.Append("SE model name: SE");
                    seModelInfo.Append(_globalState.DeviceName);
                    return seModelInfo.ToString();

                }
                // For every other type the result is number then name, e.g. 5 and "Till" give "5 -
                // Till".
                return $"{_globalState?.DeviceNumber} - {_globalState?.DeviceName}";
            }
        }

        /// <summary>
        /// Read on each get, so it follows the current providers in the global state.
        /// </summary>
        public string EftProvider => _globalState.EftProviders.AsString();

        public string LogUrl { get; }

        public string WebUrl { get; }

        public string Environment { get; }

        public string DeviceName { get; }

        public long DeviceNumber { get; }

        public string SelectedLanguageCode { get; }

        public string SyncType { get; }
    }
}
