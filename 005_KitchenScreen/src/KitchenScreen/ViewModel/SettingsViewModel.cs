/*
 * Edits the grid layout settings: both counts are copied from the configuration when constructed,
 * changed through bindings, and written back only when Save runs, after which the main page is
 * rebuilt; Cancel pops the page without saving anything.
 */
using Alvono.Base;
using KitchenScreen.Interfaces;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace KitchenScreen.ViewModel
{
    public class SettingsViewModel : BindableBase
    {
        public SettingsViewModel(IConfigurationService configurationService)
        {
            // Working copies; until SaveCommand runs, edits here leave the stored configuration
            // untouched.
            this.Rows = configurationService.Config.Rows;
            this.ItemsInRows = configurationService.Config.ItemsInRow;

            this.SaveCommand = new Command(async () =>
            {
                configurationService.Config.Rows = this.Rows;
                configurationService.Config.ItemsInRow = this.ItemsInRows;
                await configurationService.SaveAsync();
                var page = Xamarin.Forms.Application.Current.MainPage;
                // Assigning a new NavigationPage as MainPage discards the current navigation stack
                // instead of returning to the previous page.
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new MainPageEx());
            });

            this.CancelCommand = new Command(async () =>
            {
                await ((NavigableElement)Xamarin.Forms.Application.Current.MainPage).Navigation.PopAsync();
            });
        }


        private int _rows;
        public int Rows
        {
            get
            {
                return this._rows;
            }
            set
            {
                // Assigning the same value raises no PropertyChanged notification.
                if (this._rows == value)
                    return;
                this._rows = value;
                this.RaisePropertyChanged();
            }
        }
        private int _itemsInRows;
        public int ItemsInRows
        {
            get
            {
                return this._itemsInRows;
            }
            set
            {
                if (this._itemsInRows == value)
                    return;
                this._itemsInRows = value;
                this.RaisePropertyChanged();
            }
        }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
    }
}
