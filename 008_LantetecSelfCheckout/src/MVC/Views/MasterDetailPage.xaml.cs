/*
 * Code-behind for a master-detail page built from compiled XAML; its base type is fully qualified
 * because this class reuses that name.
 */
using Alvono.Base.Base.Enums;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPage : Xamarin.Forms.MasterDetailPage
    {
        public MasterDetailPage()
        {
            InitializeComponent();
        }
    }
}
