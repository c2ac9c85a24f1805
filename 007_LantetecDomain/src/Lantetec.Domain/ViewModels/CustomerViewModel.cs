/*
 * Backs a customer dialog whose result wraps the customer passed in, with an Ok command that calls
 * Close with CanSave and a Load command that pages in that customer's past sales. Each Load run
 * fetches the next page of twenty sales, sorts that page newest first, appends it to Sales and
 * advances a page counter. The IsBusy flag keeps loads from overlapping, and a dialog for a new
 * customer never loads sales.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleModel;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services;
using QuabeZo.Shared.Models;

namespace Lantetec.Domain.ViewModels
{
    public class CustomerViewModel : InputDialogViewModel<CustomerResult>
    {
        private readonly Customer _customer;
        private readonly ILogService _logService;
        private readonly BosApiService _bosApiService;
        /// <summary>
        /// Number of pages loaded so far; it starts at 0, so the first Load requests page 1.
        /// </summary>
        private int _page;
        private ICommand _okCommand;
        private ICommand _loadCommand;
        private bool _newCustomer;
        private ObservableCollection<CustomerSale> _sales;
        private OrdersViewModel _ordersViewModel;

        public CustomerViewModel(Customer customer, bool newCustomer, ILogService logService, Alvono.Forms.Localization.ILocalizer localizer, IDialogService dialogService,
            INavigationService navigationService, IRepository<Data.CardSchema> cardSchemaRepository, BosApiService bosApiService,
            Services.SaleServices.ParkingService parkingService, Services.SaleServices.RefundService refundService, CommandFactory commandFactory) : base(localizer)
        {
            _customer = customer;
            _logService = logService;
            _bosApiService = bosApiService;
            NewCustomer = newCustomer;
            Result = new CustomerResult { Customer = customer };
            Sales = new ObservableCollection<CustomerSale>();
            // The lambda reads CanSave each time the command runs, so it reflects the name at that
            // moment rather than at construction.
            OkCommand = commandFactory.CreateCommand<CustomerViewModel>("Ok", () => Close(CanSave));
            LoadCommand = commandFactory.CreateCommand<CustomerViewModel>("Load", ItemsTresholdReached);
        }

        public ICommand OkCommand
        {
            get => _okCommand;
            private set
            {
                if (Equals(_okCommand, value))
                {
                    return;
                }
                _okCommand = value;
                RaisePropertyChanged("OkCommand");
            }
        }

        public ICommand LoadCommand
        {
            get => _loadCommand;
            private set
            {
                if (Equals(_loadCommand, value))
                {
                    return;
                }
                _loadCommand = value;
                RaisePropertyChanged("LoadCommand");
            }
        }

        public bool NewCustomer
        {
            get => _newCustomer;
            set
            {
                if (_newCustomer == value)
                {
                    return;
                }
                _newCustomer = value;
                RaisePropertyChanged("NewCustomer");
            }
        }

        public ObservableCollection<CustomerSale> Sales
        {
            get => _sales;
            set
            {
                // Assigning the same collection instance again raises no change notification.
                if (Equals(Sales, value))
                {
                    return;
                }
                _sales = value;
                RaisePropertyChanged("Sales");
            }
        }

        public OrdersViewModel OrdersViewModel
        {
            get => _ordersViewModel;
            private set
            {
                if (Equals(_ordersViewModel, value))
                {
                    return;
                }
                _ordersViewModel = value;
                RaisePropertyChanged("OrdersViewModel");
            }
        }

        /// <summary>
        /// Result.Customer is the constructor's customer, so editing its Name updates this; a null
        /// or empty name gives false.
        /// </summary>
        public bool CanSave => (!string.IsNullOrEmpty(Result.Customer.Name));

        private async Task ItemsTresholdReached()
        {
            if (NewCustomer)
            {
                return;
            }
            // Drops a second trigger while a request is still running, which would otherwise ask
            // for the same page twice.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // Sorting applies only within this page of 20, so the order across pages depends
                // on the order in which the service returns pages.
                var items = (await _bosApiService.GetCustomerSales(_customer.Id.Value, _page + 1, 20))
                    .OrderByDescending(x => x.DateTimeUtc);
                // Advanced only after the call returns, so a failed fetch retries the same page
                // next time; after two successful loads _page is 2 and the next call asks for page
                // 3.
                _page++;
                foreach (var item in items)
                {
                    Sales.Add(item);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown; Sales keeps whatever was already
                // loaded.
                _logService.Exception<CustomerViewModel>(e, false, nameof(ItemsTresholdReached));
            }
            finally
            {
                // Cleared in finally so that a failure does not block later loads.
                IsBusy = false;
            }

        }

    }
}
