/*
 * Xamarin.Forms view whose layout is defined in XAML, compiled ahead of time and loaded when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvono.Base;
using System.CodeDom.Compiler;

namespace Alvono.Forms.Dialogs.Controls
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DialogPageBottomOkCancelPanel : ContentView
	{
		public DialogPageBottomOkCancelPanel ()
		{
			// Builds the XAML-declared children, so they exist only after this call.
			InitializeComponent ();
		}
	}
}
