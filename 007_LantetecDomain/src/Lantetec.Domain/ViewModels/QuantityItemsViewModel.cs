/*
 * Lets the user enter a quantity for each item of a list in turn. A keyed number is stored on the
 * selected item, the running total is recomputed, and the selection moves to the next item.
 * Initialization selects the first item and computes the total, so Items should be filled before
 * it runs. The dialog's result is the total at validation, and validation always passes. The two
 * list-switch commands are virtual and do nothing here.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>Counts quantities of a list of items (bank notes, currencies) on a numeric key pad; the total is their sum.</summary>
    public class QuantityItemsViewModel : InputDialogViewModel<decimal>
    {
        private ObservableCollectionEx<QuantityItem> _items = new ObservableCollectionEx<QuantityItem>();
        private QuantityItem _selectedItem;
        private string _numericKeyPadText;
        private bool _totalIsVisible;
        private bool _allowDecimal;
        private object _leftPanelView;
        private decimal _sumOfTotal;

        public QuantityItemsViewModel(ILocalizer localizer, IMainThreadService mainThreadService, CommandFactory commandFactory, IAppMessageService appMessageService)
            : base(localizer)
        {
            AddQuantityActionCommand = commandFactory.CreateCommand<QuantityItemsViewModel>("AddQuantity", AddQuantityAction);
            SetEurListActiveActionCommand = commandFactory.CreateCommand<QuantityItemsViewModel>("SetEurListActive", SetEurListActive);
            SetCurrencyListActiveActionCommand = commandFactory.CreateCommand<QuantityItemsViewModel>("SetCurrencyListActive", SetCurrencyListActive);
        }

        public ICommand AddQuantityActionCommand { get; }
        public ICommand SetEurListActiveActionCommand { get; }
        public ICommand SetCurrencyListActiveActionCommand { get; }

        public ObservableCollectionEx<QuantityItem> Items { get => _items; set => SetProperty(ref _items, value); }
        public QuantityItem SelectedItem { get => _selectedItem; set => SetProperty(ref _selectedItem, value); }
        public string NumericKeyPadText { get => _numericKeyPadText; set => SetProperty(ref _numericKeyPadText, value); }
        public bool TotalIsVisible { get => _totalIsVisible; set => SetProperty(ref _totalIsVisible, value); }
        public bool AllowDecimal { get => _allowDecimal; set => SetProperty(ref _allowDecimal, value); }
        public object LeftPanelView { get => _leftPanelView; set => SetProperty(ref _leftPanelView, value); }
        public decimal SumOfTotal { get => _sumOfTotal; private set => SetProperty(ref _sumOfTotal, value); }

        public override Task InitializeAsync()
        {
            SelectedItem = Items.FirstOrDefault();
            RefreshSumOfTotal();
            return base.InitializeAsync();
        }

        public virtual void SetEurListActive() { }

        public virtual void SetCurrencyListActive() { }

        public virtual void AddQuantityAction()
        {
            // Text that does not parse as a decimal, or having no selected item, leaves everything
            // unchanged, including the typed text. When decimals are not allowed, the value is cut
            // toward zero: 2.7 becomes 2, and -2.7 becomes -2.
            if (SelectedItem != null && decimal.TryParse(NumericKeyPadText, out var quantity))
            {
                SelectedItem.Quantity = AllowDecimal ? quantity : decimal.Truncate(quantity);
                NumericKeyPadText = "";
                RefreshSumOfTotal();
                SelectNext();
            }
        }

        protected void RefreshSumOfTotal()
        {
            // An item with a unit value of zero counts its quantity as is. Example: 3 notes with
            // unit value 20 plus a quantity of 4.50 with unit value 0 gives 64.50.
            SumOfTotal = Items.Sum(i => i.Quantity * (i.UnitValue == 0 ? 1 : i.UnitValue));
        }

        protected void SelectNext()
        {
            var index = Items.IndexOf(SelectedItem);
            // At the last item, or when the selected item is not in the list, the selection stays
            // where it is.
            SelectedItem = index >= 0 && index + 1 < Items.Count ? Items[index + 1] : SelectedItem;
        }

        protected override bool IsValid()
        {
            // The result is the total already computed, not a fresh sum.
            Result = SumOfTotal;
            return true;
        }
    }
}
