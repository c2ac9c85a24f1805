/*
 * Code-behind for a XAML-defined view, compiled at build time and built when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvono.SaleModel;

namespace Alvono.Forms.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptLineView : ContentView
    {
        public ReceiptLineView()
        {
            // Creates the XAML-declared child elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
