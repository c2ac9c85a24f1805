/*
 * Provides a display handler whose one method does nothing.
 */
using Alvono.Forms.Interfaces;


using Windows.UI.Xaml;


namespace Alvono.Forms.UWP
{
    public class DisplayHandler : IDisplayHandler
    {
        public void ShowBlankPageOnSecondDisplay()
        {
        }
    }
}
