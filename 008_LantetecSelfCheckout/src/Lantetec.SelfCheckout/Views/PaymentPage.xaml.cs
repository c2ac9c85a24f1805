/*
 * Code-behind for a XAML content page that is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {
        public PaymentPage()
        {
            // Loads the page's XAML-declared controls; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
