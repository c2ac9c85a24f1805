using Xamarin.Forms;

namespace Lantetec.SelfCheckout.Views
{
    /// <summary>Airport mode's home: scan a boarding pass or type a flight number (binding context: IdleViewModel).</summary>
    public partial class IdlePage : ContentPage
    {
        public IdlePage()
        {
            InitializeComponent();
        }
    }
}
