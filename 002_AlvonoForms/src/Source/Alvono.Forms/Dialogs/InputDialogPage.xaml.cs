/*
 * Code-behind for a XAML-compiled dialog page that preselects its input entry's text whenever the
 * page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvono.Forms.Converters;

namespace Alvono.Forms.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputDialogPage : ContentPage
    {
        public InputDialogPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A hidden entry is skipped, so nothing is selected.
            if (InputEntry.IsVisible) InputEntry.SelectAll();
        }
    }
}
