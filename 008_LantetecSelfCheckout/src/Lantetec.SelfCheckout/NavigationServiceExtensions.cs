using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.SelfCheckout.ViewModels;

namespace Lantetec.SelfCheckout
{
    /// <summary>The kiosk's two ways out of a screen: home (Idle in airport mode, else Sale) and Settings by its barcode.</summary>
    public static class NavigationServiceExtensions
    {
        public static Task NavigateHome(this INavigationService navigationService, IGlobalState globalState)
        {
            return globalState.IsAirportMode
                ? navigationService.NavigateAsync<IdleViewModel>()
                : navigationService.NavigateAsync<SaleViewModel>();
        }

        public static async Task<bool> NavigateToSettings(this INavigationService navigationService, string scan)
        {
            if (scan != Constants.SettingsBarcode)
            {
                return false;
            }
            await navigationService.NavigateAsync<SettingsViewModel>();
            return true;
        }
    }
}
