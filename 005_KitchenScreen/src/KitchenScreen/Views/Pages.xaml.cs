/*
 * Wires each page's XAML to its view model: four pages resolve theirs from
 * DependencyResolver.Current after InitializeComponent, and OptionsPage takes one from its caller.
 */
using KitchenScreen.Services;
using KitchenScreen.ViewModel;
using Xamarin.Forms;

namespace KitchenScreen.Views
{
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
            BindingContext = DependencyResolver.Current.Resolve<RegisterViewModel>();
        }
    }

    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = DependencyResolver.Current.Resolve<LoginViewModel>();
        }
    }

    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            BindingContext = DependencyResolver.Current.Resolve<SettingsViewModel>();
        }
    }

    public partial class HistoryPage : ContentPage
    {
        public HistoryPage()
        {
            InitializeComponent();
            BindingContext = DependencyResolver.Current.Resolve<HistoryViewModel>();
        }

        protected override async void OnAppearing()
        {
            // Reloads the history each time the page appears, not only the first time.
            await ((HistoryViewModel)BindingContext).LoadData();
        }
    }

    public partial class OptionsPage : ContentPage
    {
        /// <summary>
        /// Unlike the other pages, the view model is passed in rather than resolved.
        /// </summary>
        public OptionsPage(OptionsViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
