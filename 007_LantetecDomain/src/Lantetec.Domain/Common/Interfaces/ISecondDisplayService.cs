/*
 * Shows a logo page, or a sale page bound to a given context, on a second display. It also tells
 * whether such a display exists and supplies the screen image.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lantetec.Domain.Interfaces
{
    public interface ISecondDisplayService
    {
        Task ShowLogoPage();
        Task ShowSalePage(object bindingContext);
        bool HasSecondDisplay { get; }

        Task<ImageSource> GetSecondScreenImage();
    }
}
