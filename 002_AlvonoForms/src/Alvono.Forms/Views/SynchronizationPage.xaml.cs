using Xamarin.Forms;

namespace Alvono.Forms.Views
{
    /// <summary>Shown while the app synchronizes (its binding context is a SyncViewModel).</summary>
    public partial class SynchronizationPage : ContentPage
    {
        public SynchronizationPage()
        {
            InitializeComponent();
        }
    }
}
