/*
 * Drives a PIN login screen. The constructor records the screen name in shared configuration and
 * shows a translated prompt. EnterCommand sends PinCode to the kitchen API service between
 * busy-indicator Start and Stop calls. A returned user is stored as LoggedUser and the main page
 * is replaced; a null result or an exception shows a translated error alert instead.
 */
using System;
using System.Windows.Input;
using Alvono.Base;
using KitchenScreen.Interfaces;
using Xamarin.Forms;

namespace KitchenScreen.ViewModel
{
    public class LoginViewModel : BindableBase
    {
        private readonly IConfigurationService _configService;
        private readonly Alvono.Forms.Interfaces.ILogService _logService;

        public LoginViewModel(IDependencyResolver dependencyResolver, IConfigurationService configurationService, Alvono.Forms.Interfaces.ILogService logService, Alvono.Forms.Localization.ILocalizer localizer, Alvono.Forms.Interfaces.IBusyService busyService)
        {
            _configService = configurationService;
            _logService = logService;

            // Removing "ViewModel" from the type name gives "Login" here.
            _configService.Config.CurrentScreen = GetType().Name.Replace("ViewModel", string.Empty);

            Message = localizer.Translate("EnterPin");

            EnterCommand = new Command(async () =>
            {
                try
                {
                    await busyService.Start();
                    // The API service is fetched on each press through the resolver captured by
                    // this closure.
                    var userResult = await configurationService.GetKitchenApiService(dependencyResolver).Login(PinCode);
                    if (userResult != null)
                    {
                        _configService.Config.LoggedUser = userResult;

                        // Replacing MainPage instead of pushing onto it leaves the login page off
                        // the new navigation stack.
                        Application.Current.MainPage = new NavigationPage(new MainPageEx());
                    
                        // Clearing the PIN after a successful login empties the field if this view
                        // model is shown again.
                        PinCode = null;
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(localizer.Translate("Error"), localizer.Translate("PinCodeNotFound"), localizer.Translate("OK"));
                    }
                }
                catch (Exception e)
                {
                    _logService.Exception<LoginViewModel>("Login failed.", e);
                    await Application.Current.MainPage.DisplayAlert(localizer.Translate("Error"), localizer.Translate("LoginFailed"), localizer.Translate("OK"));
                }
                finally
                {
                    // Being in finally, Stop runs whether the login succeeds, returns null or
                    // throws.
                    await busyService.Stop();
                }
            });
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                // An ordinal match, including null to null, returns early, so no change
                // notification is raised for an unchanged value.
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        private string _pinCode;
        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (string.Equals(_pinCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pinCode = value;
                RaisePropertyChanged(nameof(PinCode));
            }
        }

        public ICommand EnterCommand { get; }
    }
}
