/*
 * Content view whose layout is defined in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDialogView : ContentView
    {
        public SelectDialogView()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
