/*
 * Backs a dialog for finding and picking an online order. Whatever is typed, or scanned as a
 * barcode, is sent to the online order service. The matching orders are shown with localized
 * titles in SearchResult. While initializing, the dialog subscribes to barcode-scan app events. It
 * also reloads an order that was already selected. SelectedOnlineOrder only shows an order that
 * can be selected, and IsValid relies on that.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>
    /// The dialog is an app message receiver so that scanned barcodes can start a search while it
    /// is open.
    /// </summary>
    public class SelectOnlineOrderViewModel : InputDialogViewModel<List<OnlineOrder>>, IAppMessageReceiver
    {
        private readonly IBusyService _busyService;
        private readonly IOnlineOrderService _onlineOrderService;
        private readonly ILogService _logService;
        private readonly IAppMessageService _appMessageService;

        private OnlineOrder _selectedOnlineOrder;
        private string _searchText;
        /// <summary>
        /// Kept as one instance that ShowOrders fills with ReplaceRange and the search clears.
        /// Bindings keep pointing at the same collection between searches.
        /// </summary>
        private ObservableCollectionEx<OnlineOrder> _searchResult = new ObservableCollectionEx<OnlineOrder>();

        public SelectOnlineOrderViewModel(ILocalizer localizer, IBusyService busyService, IOnlineOrderService onlineOrderService, ILogService logService, IAppMessageService appMessageService) : base(localizer)
        {
            _busyService = busyService;
            _onlineOrderService = onlineOrderService;
            _logService = logService;
            _appMessageService = appMessageService;
            SearchCommand = new Command(async () => { await SearchOnlineOrderAction(); });
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                    return;

                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        public ObservableCollectionEx<OnlineOrder> SearchResult
        {
            get => _searchResult;
            set
            {
                if (Equals(SearchResult, value)) return;
                _searchResult = value;
                RaisePropertyChanged(nameof(SearchResult));
            }
        }

        public ICommand SearchCommand { get; }

        public OnlineOrder SelectedOnlineOrder
        {
            // The ?? is applied before ?:, so a missing selection or one with CanSelect false both
            // read as null. Setting an order that cannot be selected stores it, but the getter
            // still returns null.
            get => _selectedOnlineOrder?.CanSelect ?? false ? _selectedOnlineOrder : null;
            set
            {
                if (Equals(_selectedOnlineOrder, value)) return;
                _selectedOnlineOrder = value;
                RaisePropertyChanged(nameof(SelectedOnlineOrder));
            }
        }

        public override async Task InitializeAsync()
        {
            // Subscribes only to BarcodeScanned. Scans then reach Handle for as long as the
            // subscription lasts.
            _appMessageService.Subscribe(this, new List<AppEvent>() {AppEvent.BarcodeScanned});
            if (SelectedOnlineOrder != null)
            {
                // An order selected before the dialog opens is fetched again through the service.
                // The reloaded copy replaces the selection.
                await _busyService.BusyCallOnMainThread(async () =>
                {
                    var order = await _onlineOrderService.Reload(SelectedOnlineOrder);
                    return SelectedOnlineOrder = order;
                });
            }
        }

        protected override bool IsValid()
        {
            // With no selection, validation fails without setting a message.
            if (SelectedOnlineOrder == null)
            {
                return false;
            }
            
            if (!SelectedOnlineOrder.CanSelect)
            {
                ValidationMessage = _localizer.Translate("OnlineOrderCannotSelect");
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Every order title starts as the translated "Order". When a reseller name is present it
        /// is appended, for example "Order - name". The titles are set before the list is replaced,
        /// so the view shows them straight away.
        /// </summary>
        private void ShowOrders(IReadOnlyList<OnlineOrder> orders)
        {
            foreach (var onlineOrder in orders)
            {
                onlineOrder.OrderTitle = _localizer.Translate("Order");
                if (!string.IsNullOrEmpty(onlineOrder.ResellerName))
                {
                    onlineOrder.OrderTitle += " - " + onlineOrder.ResellerName;
                }
            }

            SearchResult.ReplaceRange(orders);
        }

        public async Task SearchOnlineOrderAction()
        {
            // Empty text clears the results without calling the service.
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchResult.Clear();
            }
            else
            {
                try
                {
                    IsBusy = true;
                    var searchResults = await _onlineOrderService.Search(SearchText);
                    
                    // A null result from the service means the search failed and shows a message.
                    // The previous results stay on screen.
                    if (searchResults != null)
                    {
                        ShowOrders(searchResults);
                    }
                    else
                    {
                        ValidationMessage = _localizer.Translate("OnlineOrderSearchFailed");
                    }
                }
                catch (Exception e)
                {
                    _logService.Exception<SelectOnlineOrderViewModel>(e);
                    ValidationMessage = _localizer.Translate("OnlineOrderSearchFailed");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        
        /// <summary>
        /// An async void event handler, so the sender does not wait for the search. Data that is
        /// not a non-blank string is ignored. A barcode replaces the search text and starts the
        /// same search as the command.
        /// </summary>
        public async void Handle(AppEvent appMessage, object data)
        {
            if (data is string barcode && !string.IsNullOrWhiteSpace(barcode))
            {
                try
                {
                    IsBusy = true;
                    SearchText = barcode;
                    await SearchOnlineOrderAction();
                }
                catch (Exception e)
                {
                    _logService.Exception<SelectOnlineOrderViewModel>(e);
                    ValidationMessage = _localizer.Translate("OnlineOrderSearchFailed");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
    }
}
