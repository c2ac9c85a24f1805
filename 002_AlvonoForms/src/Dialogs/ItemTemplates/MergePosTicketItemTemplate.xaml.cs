/*
 * A list cell whose layout is declared in the paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs.ItemTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergePosTicketItemTemplate : ViewCell
    {
        public MergePosTicketItemTemplate()
        {
            // Builds the views declared in XAML; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
