/*
 * Code-behind for a view with a message label and a command button; Init configures both at once,
 * and the small setters change one part afterwards.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Dialogs.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPopupContent : ContentView
    {
        public ActivityPopupContent()
        {
            InitializeComponent();
        }

        public void Init(string message, bool showButton, string buttonText, ICommand buttonCommand)
        {
            // A null or empty message hides the label rather than leaving a blank line.
            Message.IsVisible = !string.IsNullOrEmpty(message);
            Message.Text = message;
            Button.IsVisible = showButton;
            Button.Command = buttonCommand;
            Button.Text = buttonText;
        }

        public void ShowButton(bool show) { Button.IsVisible = show; }

        public void SetMessage(string text) { Message.Text = text; }

        public void SetButtonText(string text) { Button.Text = text; }

        /// <summary>
        /// This is internal, so only code in this assembly can swap the button's command.
        /// </summary>
        internal void SetButtonCommand(ICommand command) { Button.Command = command; }
    }
}
