/*
 * Shows one kitchen order in a modal page bound to that order, and closes when the user taps or
 * when every line is Closed; it listens for state changes only while visible.
 */
using KitchenScreen.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace KitchenScreen
{
    public partial class ItemModalPage : ContentPage
    {
        public ItemModalPage(KitchenOrder posTicketUI)
        {
            InitializeComponent();
            BindingContext = posTicketUI;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as KitchenOrder).StateChanged += PosTicketUI_StateChanged;
        }

        /// <summary>
        /// Detaching here stops a popped page from reacting to later state changes.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as KitchenOrder).StateChanged -= PosTicketUI_StateChanged;
        }
        /// <summary>
        /// Rechecks all lines on each change; an order with no lines also counts as all closed.
        /// </summary>
        private async void PosTicketUI_StateChanged(object sender, IEnumerable<KitchenOrderLine> e)
        {
            if ((BindingContext as KitchenOrder).Items.All(x => x.State == Enums.ItemProcessingState.Closed))
            {
                await Navigation.PopModalAsync();
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }
    }
}
