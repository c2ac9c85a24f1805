/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlightBar : ContentView
    {
        public FlightBar()
        {
            // Builds the children declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
