/*
 * Hosts the bar's buttons for barcode entry and language choice, getting its services from the
 * DependencyBuilder container when it is built. The barcode button extends the session before
 * barcode entry starts. The two language buttons share one helper that stores the code in global
 * state, sets the localizer and then resets the navigation stack.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.SaleServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavBar : ContentView
    {
        private BarcodeService _barcodeService;
        private INavigationService _navigationService;
        private IGlobalState _globalState;
        private ILocalizer _localizer;
        private SessionManager _sessionManager;

        public NavBar()
        {
            InitializeComponent();

            // DependencyBuilder.Current must already be set up when this control is built, since
            // every service is resolved here.
            _barcodeService = DependencyBuilder.Current.Resolve<BarcodeService>();
            _navigationService = DependencyBuilder.Current.Resolve<INavigationService>();
            _globalState = DependencyBuilder.Current.Resolve<IGlobalState>();
            _localizer = DependencyBuilder.Current.Resolve<ILocalizer>();
            _sessionManager = DependencyBuilder.Current.Resolve<SessionManager>();
        }

        private async void Barcode_Clicked(object sender, System.EventArgs e)
        {
            // The session is extended before the barcode entry is awaited.
            _sessionManager.ExtendSession();
            await _barcodeService.EnterBarcode();
        }

        private async void NL_Clicked(object sender, System.EventArgs e)
        {
            await ChangeLanguage("nl-NL");
        }

        private async void EN_Clicked(object sender, System.EventArgs e)
        {
            await ChangeLanguage("en-US");
        }

        private async System.Threading.Tasks.Task ChangeLanguage(string language)
        {
            // Tapping the language already selected does nothing, so the stack is not reset for no
            // change.
            if (_globalState.SelectedLanguageCode != language)
            {
                _globalState.SelectedLanguageCode = language;
                _localizer.SetLanguage(language);
                // The reset comes last, so pages rebuilt by it run after global state and the
                // localizer hold the new code.
                await _navigationService.ResetNavigationStack();
            }
        }
    }
}
