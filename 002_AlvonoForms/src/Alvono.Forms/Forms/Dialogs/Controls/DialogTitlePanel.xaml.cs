/*
 * Code-behind that loads a build-compiled XAML content view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogTitlePanel : ContentView
    {
        public DialogTitlePanel()
        {
            // Without this call the XAML-declared children are never created.
            InitializeComponent ();
        }
    }
}
