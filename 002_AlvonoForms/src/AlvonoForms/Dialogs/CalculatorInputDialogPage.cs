/*
 * Code-behind for a XAML-defined page whose markup is compiled at build time.
 */
using Alvono.Forms.Behavior;
using Alvono.Forms.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Alvono.Forms.Dialogs { 
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CalculatorInputDialogPage : ContentPage {
		public CalculatorInputDialogPage() {
			// Builds the controls declared in the XAML, so they exist before anything uses them.
			InitializeComponent ();
		}
	}
}
