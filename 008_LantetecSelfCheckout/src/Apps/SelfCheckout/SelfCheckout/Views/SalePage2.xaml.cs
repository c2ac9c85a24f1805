/*
 * Builds the sale page's row template for sale lines and handles taps on those rows. Tapping a row
 * flips the bound line's IsSelected flag, and a red strip in the row's second column is visible
 * only while that flag is set. Tapping the strip runs the page view model's DeleteSelectedCommand.
 * Colors come from page resources first, then application resources.
 */
using System;
using Alvono.Forms.Components;
using Alvono.SaleModel;
using SimpleInjector;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lantetec.SelfCheckout.Utility;
using Lantetec.SelfCheckout.ViewModels;

namespace Lantetec.SelfCheckout.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalePage2 : ContentPage
    {
        public SalePage2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only acts when the tapped view is a Grid whose context is a SaleLineDataTemplate; any
        /// other sender is ignored.
        /// </summary>
        void CollectionView_SelectionChanged(object sender, EventArgs e)
        {
            if (sender is Grid grid && grid.BindingContext is SaleLineDataTemplate vm)
            {
                SaleLine line = vm.Line;
                // Toggling rather than setting lets a second tap clear the selection and hide the
                // delete strip.
                line.IsSelected = !line.IsSelected;
            }
        }

        DataTemplate CreateSaleLineTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var selectTap = new TapGestureRecognizer();
                // The recognizer sits on the whole row grid, so the handler's sender is that grid
                // and its BindingContext is the row's item.
                selectTap.Tapped += CollectionView_SelectionChanged;
                grid.GestureRecognizers.Add(selectTap);

                var lineView = new ReceiptLineView();
                Grid.SetRow(lineView, 0);
                grid.Children.Add(lineView);

                var deleteArea = new Grid();
                Grid.SetRow(deleteArea, 0);
                Grid.SetColumn(deleteArea, 1);
                deleteArea.BackgroundColor = FindColor("RedColor");
                // Visibility follows the IsSelected path on the row's binding context.
                deleteArea.SetBinding(IsVisibleProperty, nameof(SaleLine.IsSelected));
                deleteArea.WidthRequest = 70;

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.DeleteSelectedCommand", source: this));
                deleteArea.GestureRecognizers.Add(deleteTap);

                var minus = new BoxView
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 3,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 20
                };
                deleteArea.Children.Add(minus);

                grid.Children.Add(deleteArea);
                return grid;
            });
        }

        /// <summary>
        /// If the key is in neither dictionary, value stays null and the unboxing cast throws.
        /// </summary>
        Color FindColor(string key)
        {
            object value;
            if (!Resources.TryGetValue(key, out value))
                Application.Current.Resources.TryGetValue(key, out value);
            return (Color)value;
        }
    }
}
