/*
 * One interface blanks a second display. The other chooses a second display, shows Xamarin.Forms
 * pages on a display by id or on the second display with an optional size, and reports display
 * ids, height and tablet form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alvono.Forms.Interfaces
{
    public interface IDisplayHandler
    {
        void ShowBlankPageOnSecondDisplay();
    }

    /// <summary>
    /// Interface for display functionality
    /// </summary>
    
    public interface IDisplayService
    {

        Task ChooseSecondDisplay(bool force = false);
        void HideSystemBar();
        Task ShowOnDisplay(int displayId, Page page, double? width = null, double? height = null);
        Task ShowOnSecondDisplay(Page page, string displayName = "", double? width = null, double? height = null);
        bool HasSecondScreen();
        IList<int> GetDisplayIds();
        double DisplayHeight { get; }
        bool IsTablet { get; }
    }
}
