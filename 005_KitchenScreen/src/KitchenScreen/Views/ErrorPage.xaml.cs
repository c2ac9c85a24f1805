/*
 * Displays an error page with a title and a short message, and shows the full detail text in an
 * alert when its button is clicked.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace KitchenScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        /// <summary>
        /// Stays null if setup throws first, so the alert would then show no detail.
        /// </summary>
        private string _fullMessage;

        public ErrorPage(string title, string message, string fullMessage)
        {
            try
            {
                InitializeComponent();

                TitleLabel.Text = title;
                ErrorLabel.Text = message;

                _fullMessage = fullMessage;
            }
            catch (Exception ex)
            {
                // Setup failures are reported in an alert rather than thrown from the constructor.
                DisplayAlert("Error", ex.ToString(), "OK");
            }
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            DisplayAlert("Error detail", _fullMessage, "OK");
        }
    }
}
