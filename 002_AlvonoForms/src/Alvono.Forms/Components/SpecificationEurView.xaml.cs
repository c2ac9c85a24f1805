/*
 * Code-behind for a Xamarin.Forms content view whose constructor only loads its XAML-compiled
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecificationEurView : ContentView
    {
        public SpecificationEurView()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
