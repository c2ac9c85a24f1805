/*
 * Xamarin.Forms selection page code-behind; it only loads its XAML, which is compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Alvono.Forms.Dialogs.Controls;
using Alvono.Forms.Converters;

namespace Alvono.Forms.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDialogPage : ContentPage
    {
        public SelectDialogPage()
        {
            // Builds the controls declared in XAML; the constructor adds no logic of its own.
            InitializeComponent();
        }
    }
}
