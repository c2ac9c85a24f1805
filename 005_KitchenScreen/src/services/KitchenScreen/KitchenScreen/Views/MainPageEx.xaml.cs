/*
 * Binds the page to the main view model, sizes the order tiles from the page size and the
 * configured grid, and loads orders only on the first appearance while the configuration is
 * activated.
 */
using KitchenScreen.Interfaces;
using KitchenScreen.Services;
using KitchenScreen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace KitchenScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageEx : ContentPage
    {
        bool _isLoaded;
        IConfigurationService _configService;

        public MainPageEx()
        {
            InitializeComponent();

            BindingContext = DependencyResolver.Current.Resolve<MainViewModel>();

            SizeChanged += MainPageEx_SizeChanged;

            _configService = DependencyResolver.Current.Resolve<IConfigurationService>();
        }

        private void MainPageEx_SizeChanged(object sender, EventArgs e)
        {
            // Keeps 160 units free and splits the rest across the configured rows, e.g. Height 800
            // with Rows 4 gives (800-160)/4 = 160.
            MainViewModel.Default.ItemHeight = (this.Height - 160) / _configService.Config.Rows;
            // Keeps 10 units per tile plus 30, e.g. Width 1000 with ItemsInRow 5 gives
            // (1000-50-30)/5 = 184.
            MainViewModel.Default.ItemWidth = (this.Width - ((_configService.Config.ItemsInRow) * 10) - 30) / _configService.Config.ItemsInRow;
        }

        protected override async void OnAppearing()
        {
            if (DependencyResolver.Current.Resolve<IConfigurationService>().Config.IsActivated && !_isLoaded)
            {
                // Set before awaiting so an appearance during the load does not start a second
                // one; until activation, every appearance checks again.
                _isLoaded = true;
                await ((MainViewModel)BindingContext).LoadOrders();
            }
        }
    }
}
