/*
 * Xamarin.Forms dialog page code-behind with no logic beyond loading its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvono.Forms.Dialogs.Controls;

namespace Alvono.Forms.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDialogPage : ContentPage
    {
        public MessageDialogPage()
        {
            // Creates the page's controls from the XAML markup.
            InitializeComponent();
        }
    }
}
