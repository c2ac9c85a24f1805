/*
 * Code-behind for a tax settings page; its constructor only builds the controls declared in its
 * XAML.
 */
using Lantetec.SelfCheckout.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaxSettingsPage : ContentPage
    {
        public TaxSettingsPage()
        {
            InitializeComponent();
        }
    }
}
