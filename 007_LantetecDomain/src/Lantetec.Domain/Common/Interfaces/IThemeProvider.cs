/*
 * Switches the app theme by brand and restores a stored theme. It gives the primary color as a
 * nullable Color and an image path for each resource, and exposes a ThemeChanged event.
 */
using Alvono.Base.Common.Enums;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lantetec.Domain.Interfaces
{
    public interface IThemeProvider
    {
        event System.EventHandler ThemeChanged;

        Task ChangeThemeAsync(BrandEnum theme);
        Task SetStoredTheme();
        Color? GetPrimaryColor();
        BrandEnum Brand { get; }
        string GetImagePath(string resource);
    }
}
