using Alvono.Forms.Interfaces;


using Windows.Graphics.Display;
using Windows.UI.Xaml;

using Xamarin.Forms.Platform.UWP;

namespace Alvono.Forms.UWP
{
    public class DisplayHandler : IDisplayHandler
    {
        public void ShowBlankPageOnSecondDisplay()
        {
        }
    }
}
