/*
 * Backs an order history page. LoadData reads every stored kitchen order, keeps the finished ones
 * newest first, wraps each as a read-only KitchenOrder and swaps them into Orders in one
 * assignment. Tapping an order opens a modal detail page, and CancelCommand pops this page off the
 * navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base;
using KitchenScreen.Database;
using KitchenScreen.Models;
using Xamarin.Forms;

namespace KitchenScreen.ViewModel
{
    public class HistoryViewModel : BindableBase
    {
        private readonly KitchenScreenDbContext _context;

        private ObservableCollection<KitchenOrder> _orders = new ObservableCollection<KitchenOrder>();

        public HistoryViewModel(KitchenScreenDbContext context)
        {
            _context = context;

            CancelCommand = new Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            });
        }

        public ICommand CancelCommand { get; }

        public ObservableCollection<KitchenOrder> Orders
        {
            get
            {
                return _orders;
            }
            set
            {
                // ObservableCollection has no Equals override, so this compares references:
                // assigning the same instance raises nothing, while a new collection always
                // notifies.
                if (Equals(Orders, value))
                {
                    return;
                }

                _orders = value;
                RaisePropertyChanged(nameof(Orders));
            }
        }

        public async Task LoadData()
        {
            var rep = new GenericRepository<KitchenOrderDb>(_context);
            var dbList = (await rep.GetAllAsync()).ToList();

            // With an empty table Orders is left untouched, so any earlier list stays on screen.
            if (dbList.Any())
            {
                // The whole table is loaded first, so filtering and sorting run in memory. Sorting
                // Created descending puts the newest finished order at index 0.
                var orders = dbList.Where(x => x.Dto.OrderState == Alvono.Base.Base.Enums.OrderState.Finished).OrderByDescending(x => x.Dto.Created).Select(x => new KitchenOrder(x.Dto)).ToList();
                orders.ForEach(x =>
                {
                    // Each wrapper gets the handler, so a tap on any listed order reaches
                    // HandleOnOpenDetailRequested with that order as sender.
                    x.OpenDetailRequested += HandleOnOpenDetailRequested;
                    x.IsReadOnly = true;
                });
                Orders = new ObservableCollection<KitchenOrder>(orders);
            }
        }

        private async void HandleOnOpenDetailRequested(object sender, EventArgs e)
        {
            var order = (KitchenOrder)sender;
            await Application.Current.MainPage.Navigation.PushModalAsync(new ItemModalPage(order));
        }
    }
}
