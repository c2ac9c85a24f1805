/*
 * Xamarin.Forms page code-behind whose content is defined in XAML compiled at build time.
 */
using Alvono.Forms.Dialogs.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDialogOkPage : ContentPage
    {
        public MessageDialogOkPage()
        {
            // Builds the XAML-defined controls; the constructor does nothing else.
            InitializeComponent();
        }
    }
}
