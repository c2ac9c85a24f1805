using Xamarin.Forms;

namespace Lantetec.SelfCheckout.Views
{
    /// <summary>First start: staff enter the self-checkout's activation code (binding context: ActivationViewModel).</summary>
    public partial class ActivationPage : ContentPage
    {
        public ActivationPage()
        {
            InitializeComponent();
        }
    }
}
