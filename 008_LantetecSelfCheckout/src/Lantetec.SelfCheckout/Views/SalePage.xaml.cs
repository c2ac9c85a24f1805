/*
 * Code-behind for a sale page that compiles its XAML and, on a selection change, makes the tapped
 * sale line the sale's selected line in the page's SaleViewModel.
 */
using System;

using Lantetec.SelfCheckout.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lantetec.SelfCheckout.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalePage : ContentPage
    {
        public SalePage()
        {
            InitializeComponent();
        }

        void CollectionView_SelectionChanged(object sender, System.EventArgs e)
        {
            if (this.BindingContext is SaleViewModel vm)
            {
                // The line is read from the sender's binding context, not from the event
                // arguments.
                var saleLine = (sender as Element).BindingContext as Alvono.SaleModel.SaleLine;

                // A line already marked selected is not assigned again.
                if (saleLine.IsSelected != true)
                {
                    vm.Sale.SelectedSaleLine = saleLine;
                }
            }
        }
    }
}
