/*
 * Page code-behind that, on a selection change, makes the sale line bound to the sender the sale's
 * selected line and notifies the sale.
 */
using System;
using Alvono.SaleModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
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

        private void CollectionView_SelectionChanged(object sender, EventArgs e)
        {
            // Nothing happens unless the page is bound to a SaleViewModel.
            if (BindingContext is SaleViewModel viewModel)
            {
                // Make sure the selected line is the actual line instance in sourece collection
                var currentSelectedLine = (sender as Element).BindingContext as SaleLine;
                // A line already reporting IsSelected is skipped, so nothing is reassigned or
                // re-notified.
                if (currentSelectedLine.IsSelected == false)
                {
                    viewModel.Sale.SelectedSaleLine = currentSelectedLine;
                    // Runs after the assignment, so the notification sees the new line.
                    viewModel.Sale.OnSelectedSaleLineChanged();
                }
            }
        }
    }
}
