/*
 * Runs a modal customer search against the sync web API and hands back a CustomerResult. A search
 * runs once on initialization and again on every change to SearchText, and its results, sorted by
 * customer number, replace Items. The user can finish in three ways: pick a customer directly
 * (OkCommand), open the customer detail dialog and adopt its result (CustomerInfoCommand), or ask
 * for a new customer (NewCustomerCommand). The last way closes without a result and sets
 * CreateNewCustomer.
 */
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Alvono.Forms.Localization;
using Lantetec.Domain.Models;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Data;
using Alvono.SaleModel;

namespace Lantetec.Domain.ViewModels
{
    public class SearchCustomerViewModel : InputDialogViewModel<CustomerResult>
    {
        private string _searchText;
        private readonly Sync.ISyncWebApi _syncWebApi;
        private bool _createNewCustomer;
        private bool _isAlreadyCustomerAttached;
        private ICommand _selectionItemCommand;
        private ObservableCollection<Customer> _items;

        public SearchCustomerViewModel(
            ILocalizer localizer,
            Sync.ISyncWebApi syncWebApi,
            IRepository<CardSchema> cardSchemaRepository,
            ILogService logService,
            IDialogService dialogService,
            INavigationService navigationService,
            CommandFactory commandFactory,
            Services.BosApiService bosApiService,
            Services.SaleServices.ParkingService parkingService,
            Services.SaleServices.RefundService refundService) : base(localizer)
        {
            // Closing with false leaves Result unset, so CreateNewCustomer is what separates a
            // new-customer request from a plain cancel.
            NewCustomerCommand = commandFactory.CreateCommand<SearchCustomerViewModel>("NewCustomer",
                () =>
                {
                    CreateNewCustomer = true;
                    Close(false);
                });
            // The command parameter is matched against Customer.Id as an int?. First throws if
            // Items holds no customer with that id, or if Items is still null.
            CustomerInfoCommand = new Command(async customerId =>
            {
                var customerViewModel = await dialogService.ShowModalPage(
                    new CustomerViewModel(
                        Items.First(x => x.Id == (int?)customerId),
                        false,
                        logService,
                        localizer,
                        dialogService,
                        navigationService,
                        cardSchemaRepository,
                        bosApiService,
                        parkingService,
                        refundService,
                        commandFactory));

                // Only a successful detail dialog counts: its Result becomes this dialog's Result
                // and this dialog closes with success. Otherwise the search list stays open.
                if (customerViewModel.DialogResultSuccess)
                {
                    Result = customerViewModel.Result;
                    Close(true);
                }
            });
            // The lambda reads _syncWebApi when it runs, not when it is built. Assigning the field
            // at the end of the constructor is therefore enough, as long as no command executes
            // inside the constructor.
            SearchCommand = commandFactory.CreateCommand<SearchCustomerViewModel>("Search", async () =>
            {
                try
                {
                    IsBusy = true;
                    var result = await _syncWebApi.SearchForCustomers(SearchText);
                    // A null Customers list becomes an empty list, so after any successful search
                    // Items is a non-null collection, possibly empty.
                    var customers = result.Customers != null ? result.Customers.OrderBy(x => x.Number).ToList() : new List<Customer>();
                    Items = new ObservableCollection<Customer>(customers);
                }
                catch (Exception ex)
                {
                    // On failure only a warning is logged. Items keeps the previous results (or
                    // null before the first success), and the finally block still clears IsBusy.
                    logService.Warning<SearchCustomerViewModel>(this, "Search customer failed on " + ex.Message);
                }
                finally
                {
                    IsBusy = false;
                }
            });
            OkCommand = new Command(
                param =>
                {
                    // While IsAlreadyCustomerAttached is true the command does nothing and the
                    // dialog stays open. Otherwise the parameter must be a Customer, or the cast
                    // throws.
                    if (!IsAlreadyCustomerAttached)
                    {
                        Result = new CustomerResult
                        {
                            Customer = (Customer)param
                        };
                        Close(true);
                    }
                });
            _syncWebApi = syncWebApi;
        }

        /// <summary>
        /// Execute starts the async search and does not wait for it, so the returned completed task
        /// says nothing about whether results have arrived.
        /// </summary>
        public override Task InitializeAsync()
        {
            // Call search query
            SearchCommand.Execute(null);

            return Task.CompletedTask;
        }

        public bool CreateNewCustomer
        {
            get => _createNewCustomer;
            set
            {
                if (_createNewCustomer == value) return;
                _createNewCustomer = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAlreadyCustomerAttached
        {
            get => _isAlreadyCustomerAttached;
            set
            {
                if (_isAlreadyCustomerAttached == value) return;
                _isAlreadyCustomerAttached = value;
                RaisePropertyChanged();
            }
        }

        public ICommand SearchCommand { get; }
        public ICommand SelectionItemCommand
        {
            get => _selectionItemCommand;
            private set
            {
                if (Equals(_selectionItemCommand, value)) return;
                _selectionItemCommand = value;
                RaisePropertyChanged();
            }
        }
        public ICommand NewCustomerCommand { get; }
        public ICommand CustomerInfoCommand { get; }

        /// <summary>
        /// Stays null until the first search succeeds. Each search swaps in a new collection rather
        /// than editing the old one, and that raises PropertyChanged.
        /// </summary>
        public ObservableCollection<Customer> Items
        {
            get => _items;
            private set
            {
                if (Equals(Items, value)) return;
                _items = value;
                RaisePropertyChanged();
            }
        }

        public ICommand OkCommand { get; }

        public string SearchText
        {
            get => _searchText;

            set
            {
                // An unchanged value under ordinal comparison neither notifies nor searches. Each
                // real change, even one character, issues a new web search at once.
                if (string.Equals(_searchText, value, StringComparison.Ordinal)) return;
                _searchText = value;
                RaisePropertyChanged();
                SearchCommand.Execute(null);
            }
        }
    }
}
