/*
 * Code-behind for a Xamarin.Forms view whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionExpiredPanel : ContentView
    {
        public SessionExpiredPanel()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
