/*
 * Keeps every tracked kitchen order in _allItems and shows one page of them at a time in Items,
 * with a page button strip in Pages. Orders come in through LoadOrders, which asks the kitchen API
 * and falls back to the SyncService's stored orders, and through the SyncService's OrdersLoaded
 * event. Both paths pass each DTO to AddItem, which either creates a new tile or updates an open
 * order that shares its SaleGuid. LoadOrders creates the SyncService that AddItem, Remove and the
 * tile handlers use, so it has to run before them. A one-second timer, started by the first
 * AddItem, updates elapsed times and removes finished tiles five seconds after they finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Extensions;
using Alvono.Forms.Services;
using KitchenScreen.Database;
using KitchenScreen.Enums;
using KitchenScreen.Extensions;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using KitchenScreen.Services;
using KitchenScreen.Views;
using SimpleInjector;
using Xamarin.Forms;
using QuabeZo.Shared.Models.Orders;
using Command = Xamarin.Forms.Command;
using Lantetec.Domain;
using Lantetec.Domain.Interfaces;

namespace KitchenScreen.ViewModel
{
    public class MainViewModel : BindableBase
    {
        #region Fields

        private readonly IDependencyResolver _dependencyResolver;
        private readonly IConfigurationService _configService;

        private readonly ILogService _logService;
        private readonly ILocalizer _localizer;
        private readonly IBusyService _busyService;

        private readonly KitchenScreenDbContext _kitchenScreenDbContext;
        /// <summary>
        /// Every tracked order, unpaged and unfiltered; Items only ever holds one page-sized slice
        /// of this or of _filteredItems.
        /// </summary>
        private readonly ObservableCollection<KitchenOrder> _allItems = new ObservableCollection<KitchenOrder>();
        /// <summary>
        /// Tiles per page, taken as ItemsInRow × Rows; the paging arithmetic divides by it, so it
        /// must be above zero.
        /// </summary>
        private int _pageSize;
        /// <summary>
        /// Null means no filter. PageCommand pages over _allItems when this is null and over
        /// _filteredItems otherwise.
        /// </summary>
        private ItemProcessingState? _filter;
        /// <summary>
        /// Snapshot taken by the last FilterCommand; it is not refreshed when orders are added or
        /// removed later.
        /// </summary>
        private List<KitchenOrder> _filteredItems;
        private double _itemHeight;
        private double _itemWidth;
        /// <summary>
        /// The page that is currently shown; it is cleared and refilled in place by ResetItems.
        /// </summary>
        private ObservableCollection<KitchenOrder> _items = new ObservableCollection<KitchenOrder>();
        /// <summary>
        /// Created lazily by the first LoadOrders call and null until then.
        /// </summary>
        private SyncService _syncService;
        private KitchenOrder _selectedItem;
        private ObservableCollection<PageItem> _pages = new ObservableCollection<PageItem>();
        private string _selectedState;
        /// <summary>
        /// Ensures AddItem starts the one-second refresh timer once only.
        /// </summary>
        private bool _isTimerRunning;

        #endregion

        #region Ctor

        public MainViewModel(IDependencyResolver dependencyResolver, IConfigurationService configurationService, ILogService logService, ILocalizer localizer, IBusyService busyService, BackgroundJobManager backgroundJobManager)
        {
            _logService = logService;
            
            _localizer = localizer;
            _busyService = busyService;
            _dependencyResolver = dependencyResolver;
            _configService = configurationService;
            _selectedState = _localizer.Translate("All");

            // For example, 3 tiles per row and 2 rows give 6 tiles per page.
            _pageSize = _configService.Config.ItemsInRow * _configService.Config.Rows;

          
            // For this class the type name "MainViewModel" becomes "Main".
            _configService.Config.CurrentScreen = GetType().Name.Replace("ViewModel", String.Empty);
            
         
            // The static Default always points at the most recently constructed instance.
            Default = this;

            SettingsCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new SettingsPage()));
            // The parameter is an ItemProcessingState? and null shows every order. The command
            // rebuilds the filtered list, shows its first page, rebuilds the page buttons and
            // selects page 1.
            FilterCommand = new Command(param =>
            {
                var state = (ItemProcessingState?)param;
                _filteredItems = _allItems.ToList();
                _filter = state;
                if (state != null)
                {
                    _filteredItems = _allItems.Where(x => x.State == _filter).ToList();

                }

                ResetItems(_filteredItems.Take(_pageSize));
                // The page count is the ceiling of count / pageSize. With 13 orders and 6 per page
                // this is 2 + 1 = 3 buttons, labelled "1" to "3".
                Pages = new ObservableCollection<PageItem>(Enumerable.Range(1, (_filteredItems.Count / _pageSize + (_filteredItems.Count % _pageSize > 0 ? 1 : 0))).Select(x=>new PageItem(){Page = x.ToString()}).ToList());
                if (Pages.Any())
                    Pages[0].IsSelected = true;
            });
            ActivateCommand = new Command(async () =>
            {
                var config = _configService.GetKitchenApiService(_dependencyResolver);
                // ConfigureAwait(false) means the code after this await may run off the UI thread,
                // so the UI work below is marshalled with BeginInvokeOnMainThread.
                if (await Application.Current.MainPage.DisplayAlert(_localizer.Translate("Deactivation"), _localizer.Translate("DeactivationMessage"), _localizer.Translate("Yes"), _localizer.Translate("No")).ConfigureAwait(false))
                {
                    // The local cleanup and the switch to registration run only when the API
                    // reports that deactivation succeeded.
                    var result = await config.Deactivate();
                    if (result)
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Items.Clear();
                            backgroundJobManager.Stop();
                            await _configService.ClearAsync();
                            await _configService.Init();
                            Application.Current.MainPage = new NavigationPage(new RegisterPage());
                        });
                }

             
            });
            LogoutCommand = new Command((async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert(_localizer.Translate("Logout"), _localizer.Translate("LogoutMessage"), _localizer.Translate("Yes"), _localizer.Translate("No")).ConfigureAwait(false))
                {

                        // Clears the logged user and persists it before swapping to the login
                        // page. That UI swap is marshalled because the dialog await is not bound
                        // to the UI thread.
                        _configService.Config.LoggedUser = null;
                        await _configService.SaveAsync();
                        Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = new NavigationPage(new LoginPage()));
                    


                }
            }));
            RefreshCommand = new Command(async () =>
            {
                // Reloads from the source, then re-applies the current filter on the UI thread so
                // the paging matches the new data.
                Items.Clear();
                await LoadOrders();
                Device.BeginInvokeOnMainThread(() => FilterCommand.Execute(_filter));
            });
            PageCommand = new Command((page) =>
            {
                // The parameter is a 1-based page label. For example, "3" gives index 2, which
                // skips 2 × pageSize orders.
                var index = int.Parse(page.ToString())-1;
                if (!_filter.HasValue)
                {
                    ResetItems( _allItems.Skip(index * _pageSize).Take(_pageSize));
                }
                else
                    ResetItems(_filteredItems.Skip(index * _pageSize).Take(_pageSize));
                foreach (var pageItem in Pages)
                {
                    if(pageItem.IsSelected)
                        pageItem.IsSelected = false;

                    // The label is compared with the parameter object, so the selection only moves
                    // when the parameter is the same label string.
                    if (pageItem.Page.Equals(page))
                        pageItem.IsSelected = true;
                }



            });
            HistoryCommand=new Command(async () => 
                await Application.Current.MainPage.Navigation.PushAsync(new HistoryPage()));
            OptionsCommand = new Command(async()=>
            {
              
                var vm = new OptionsViewModel(localizer);
                var page = new OptionsPage(vm);
                // An option the menu handles as a command returns true from SelectOption. Any
                // other value is taken as a language code. The modal is popped in both cases.
                vm.OptionSelected+= async (s, e) =>
                {
                   var canClose = !SelectOption(e);

                   if (canClose)
                       SelectLanguage(e);

                   await Application.Current.MainPage.Navigation.PopModalAsync();
                   

                };
                await Application.Current.MainPage.Navigation.PushModalAsync(page);
            });
              
              
        }

        public static MainViewModel Default { get; private set; }



        #endregion

        #region Properties

       
        public ICommand OptionsCommand { get; }
        public ICommand SettingsCommand { get; }
        public ICommand FilterCommand { get; }
        public ICommand ActivateCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand PageCommand { get; }
        public ICommand HistoryCommand { get; }

        public double ItemHeight
        {
            get => _itemHeight;
            set
            {
                if (_itemHeight == value) return;
                _itemHeight = value;
                RaisePropertyChanged(nameof(ItemHeight));
            }
        }

        public double ItemWidth
        {
            get => _itemWidth;
            set
            {
                if (_itemWidth == value) return;
                _itemWidth = value;
                RaisePropertyChanged(nameof(ItemWidth));
            }
        }

        public KitchenOrder SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        public ObservableCollection<KitchenOrder> Items
        {
            get => _items;
            set
            {
                if (Equals(Items, value)) return;
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public ObservableCollection<PageItem> Pages
        {
            get => _pages;
            set
            {
                if (Equals(Pages, value)) return;
                _pages = value;
                RaisePropertyChanged(nameof(Pages));
            }
        }

        /// <summary>
        /// Each read builds a new list. The two codes match the values that SelectLanguage
        /// recognises.
        /// </summary>
        public List<string> Languages => new List<string>() { "EN", "NL" };

        /// <summary>
        /// The labels are translated, and the SelectedState setter compares against the same
        /// translations. A label change therefore has to happen in both places.
        /// </summary>
        public List<string> States => new List<string>() {_localizer.Translate("All"), _localizer.Translate("New"), _localizer.Translate("Preparing")};

        public string SelectedState
        {
            get => _selectedState;
            set
            {
                if (string.Equals(_selectedState, value, StringComparison.Ordinal)) return;
                _selectedState = value;
                RaisePropertyChanged(nameof(SelectedState));
                // "All" or any label that is not recognised leaves the state null, which
                // FilterCommand treats as no filter.
                ItemProcessingState? state = null;
                if (_selectedState.Equals(_localizer.Translate("New")))
                    state = ItemProcessingState.New;
                else if (_selectedState.Equals(_localizer.Translate("Preparing")))
                    state = ItemProcessingState.Preparing;
                else if(_selectedState.Equals(_localizer.Translate("Closed")))
                    state = ItemProcessingState.Closed;

                FilterCommand.Execute(state);
            }
        }

        #endregion

        /// <summary>
        /// Compares against translated labels, so the option text must be in the current UI
        /// language. It returns true only when it matched and ran one of the four commands.
        /// </summary>
        public bool SelectOption(string option)
        {
            if (option.Equals(_localizer.Translate("ShowHistory")))
            {
                HistoryCommand.Execute(null);
                return true;
            }
            if (option.Equals(_localizer.Translate("Logout")))
            {
                LogoutCommand.Execute(null);
                return true;
            }
            if (option.Equals(_localizer.Translate("Tiles")))
            {
                SettingsCommand.Execute(null);
                return true;
            }
            if (option.Equals(_localizer.Translate("Deactivate")))
            {
                ActivateCommand.Execute(null);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Stops the sync service before the main page is rebuilt. Values other than "EN" and "NL"
        /// leave the culture unchanged but are still saved and still trigger the reset.
        /// </summary>
        public void SelectLanguage(string value)
        {
            if (_syncService != null)
                _syncService.Stop();

            if (value.Equals("EN"))
                _localizer.SetLanguage("en-US");

            if(value.Equals("NL"))
                _localizer.SetLanguage("nl-NL");

            Reset(value);
            
            
        }

        /// <summary>
        /// Returns false only when an exception is caught and logged. Skipped refunds and stops
        /// also return true.
        /// </summary>
        public bool AddItem(KitchenOrderDto kitchenOrder)
        {
            try
            {
                // Only an open order, in state New or Preparing, with the same SaleGuid counts as
                // a match. A DTO for a sale that is already closed therefore creates a new tile.
                var order = _allItems.FirstOrDefault(x => x.SaleGuid == kitchenOrder.SaleGuid && (x.State == ItemProcessingState.New || x.State ==ItemProcessingState.Preparing));
                if (order == null)
                {
                    //check refund or stop order
                    if (kitchenOrder.OrderState == OrderState.closed_refund)
                    {
                        _logService.Information<MainViewModel>("Original order not found, can't process refund", "AddItem");
                        return true;

                    }

               
                    if (kitchenOrder.OrderState == OrderState.stopped)
                    {
                        _logService.Information<MainViewModel>("Original order not found, can't process stop", "AddItem");
                        return true;
                    }

                    var item = new KitchenOrder(kitchenOrder);
                    // A single partially completed line is enough to put the whole order into
                    // Preparing. Otherwise the DTO's order state is mapped.
                    item.State = kitchenOrder.OrderLines.Any(ol => ol.State == PosTicketOrderKitchenState.PartialCompletion) 
                        ? ItemProcessingState.Preparing 
                        : MapOrderState(kitchenOrder.OrderState);
                    item.Start = DateTime.Now;
                    
                    // The view model reacts to tile actions through these three events.
                    item.StateChanged += HandleOnItemStateChanged;
                    item.RemoveOrderRequested += HandleOnRemoveOrderRequested;
                    item.OpenDetailRequested += HandleOnOpenDetailRequested;
                    _allItems.Add(item);
                    _syncService.AddOrUpdate(kitchenOrder);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // New tiles are appended only while the shown page has room. Otherwise a
                        // page button is added once the order count needs one more. For example,
                        // with 6 per page and 7 orders, Pages grows from "1" to "1","2".
                        if (Items.Count < _pageSize)
                        {
                            if (!Pages.Any())
                            {
                                var page = new PageItem() {Page = "1", IsSelected = true};
                                Pages.Add(page);
                            }

                            Items.Add(item);
                        }
                        else
                        {
                            var pages = _allItems.Count / _pageSize + (_allItems.Count % _pageSize > 0 ? 1 : 0);
                            if (Pages.Count < pages)
                            {
                                var pageItem = Pages.LastOrDefault();
                                var lastPage = new PageItem() {Page = $"{(int.Parse(pageItem.Page) + 1)}"};
                                Pages.Add(lastPage);
                            }
                        }
                            
                    });

                }
                else
                {
                    
                    // The sync service is updated before the in-memory order is.
                    _syncService.Update(kitchenOrder, false);
                    order.Update(kitchenOrder);
                }


                // The timer callback returns true, so it repeats for as long as the app runs.
                if (!_isTimerRunning)
                {
                    _isTimerRunning = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Device.StartTimer(TimeSpan.FromSeconds(1), RefreshSelectedTime);
                    });

                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.Exception<MainPageEx>(ex, false, "AddItem", "Failed to add item.");
                return false;
            }
        }

        public async Task LoadOrders()
        {
            var configService = _configService.GetKitchenApiService(_dependencyResolver);
          
            // The busy indicator is shown only on the first load, when the sync service does not
            // exist yet.
            if(_syncService == null)
                await _busyService.Start("",false);


            if (_syncService == null) // the local server mode keeps its orders and reports their states through SyncService too
            {
                _syncService = new SyncService(configService);
                
                _syncService.OrdersLoaded += HandleOnOrdersLoaded;
                _syncService.Start();
            }

            try
            {

                // A null result from the API falls back to the orders the sync service has stored.
                var kitchenOrders = await configService.GetKitchenOrders();
                if (kitchenOrders == null)
                {
                    kitchenOrders = _syncService.GetOrders();
                }

                // Local orders whose OrderId is missing from the fresh list are dropped from both
                // collections and from the sync service before the new data is merged.
                if (_allItems.Any())
                {
                    var toDelete = new List<KitchenOrder>();
                    foreach (var item in _allItems)
                    {
                        if(kitchenOrders.Any(x=>x.OrderId==item.OrderId))
                            continue;
                        toDelete.Add(item);
                    }


                    foreach (var item in toDelete)
                    {
                        _allItems.Remove(item);
                        Items.Remove(item);
                        _syncService.Remove(item.SaleGuid);
                    }
                }
                _logService.Information<MainPageEx>($"Initial data loaded - number of loaded orders: {kitchenOrders?.Count()}", "LoadOrders");

                if (kitchenOrders != null)
                    kitchenOrders.ForEach(x =>
                    {

                        // AddItem updates orders that are already open and adds the rest, so
                        // repeated loads do not duplicate open tiles.
                        AddItem(x);
                    });
            }
            catch (Exception ex)
            {
                _logService.Exception<MainPageEx>(ex, false, "LoadOrders", "Failed to load data.");
            }
            finally
            {
                // Runs in finally so that a failed load still clears the busy indicator.
                await _busyService.Stop();
            }

        }

        /// <summary>
        /// Terminal order states map to Closed, and every other state starts as New.
        /// </summary>
        private ItemProcessingState MapOrderState(OrderState orderState)
        {
            switch (orderState)
            {
                case OrderState.closed:
                case OrderState.stopped:
                case OrderState.closed_refund:
                    return ItemProcessingState.Closed;
                
                default:
                    return ItemProcessingState.New;

            }
        }

        /// <summary>
        /// Returns false when no order has this OrderId. SingleOrDefault throws if more than one
        /// order matches.
        /// </summary>
        public bool Remove(int orderId)
        {
            var kitchenOrder = _allItems.SingleOrDefault(i => i.OrderId == orderId);


            if (kitchenOrder == null)
                return false;

            // The order is marked stopped and taken off the screen straight away. The page buttons
            // are not recomputed here.
            kitchenOrder.State = ItemProcessingState.Stopped;
            kitchenOrder.Order.OrderState = OrderState.stopped;
            kitchenOrder.Finished = DateTime.Now;
            _allItems.Remove(kitchenOrder);
            Items.Remove(kitchenOrder);
            _syncService.Finish(kitchenOrder.Order);

            return true;
        }


        /// <summary>
        /// Timer tick. Open orders get Start − now, which is negative elapsed time: an order
        /// started 90 seconds ago shows −00:01:30. Closed orders get Finished − now, or zero when
        /// Finished is not set.
        /// </summary>
        private bool RefreshSelectedTime()
        {
            _allItems.Where(x => x.State == ItemProcessingState.Preparing || x.State == ItemProcessingState.New).ToList().ForEach(x => x.Miliseconds = x.Start - DateTime.Now);
            
            _allItems.Where(x => x.State == ItemProcessingState.Closed).ToList().ForEach(x => x.Miliseconds = x.Finished != null ? x.Finished.Value  - DateTime.Now : new TimeSpan(0));

            // Only tiles on the page being shown are checked. A terminal tile is removed once its
            // Finished time is more than five seconds older than the current UTC time.
            var toRemove = Items.Where(x =>    (x.State == ItemProcessingState.Closed || x.State == ItemProcessingState.Stopped || x.State ==ItemProcessingState.Refunded) && x.Finished != null && x.Finished.Value < DateTime.UtcNow.AddSeconds(-5)).ToList();
            if (toRemove.Any())
            {
                toRemove.ForEach(x =>
                {
                    x.State = ItemProcessingState.Removed;
                    x.Order.OrderState = OrderState.closed;
                });
                foreach (var kitchenOrder in toRemove)
                {
                    _allItems.Remove(kitchenOrder);
                    Items.Remove(kitchenOrder);
                    _syncService.Finish(kitchenOrder.Order);
                }

                UpdatePages();

            }


            // Returning true keeps Device.StartTimer repeating.
            return true;
        }

        /// <summary>
        /// Refills the same collection instead of replacing it, so the bound view keeps its
        /// ItemsSource instance.
        /// </summary>
        private void ResetItems(IEnumerable<KitchenOrder> postickets)
        {
            Items.Clear();
            foreach (var posticket in postickets)
            {                                                
                Items.Add(posticket);
            }
        }

        /// <summary>
        /// The new line and order states are applied locally only after the API accepts the update.
        /// A rejected update leaves the tile unchanged.
        /// </summary>
        private async void HandleOnItemStateChanged(object sender, IEnumerable<KitchenOrderLine> kitchenOrderLineDto)
        {
            var item = (KitchenOrder) sender;
            var result =  await _configService.GetKitchenApiService(_dependencyResolver).UpdateState(item.SaleGuid, kitchenOrderLineDto.Select(x=>x.Line));
            if (result)
            {

                foreach (var kitchenOrderLine in kitchenOrderLineDto)
                {
                    kitchenOrderLine.ChangeState();
                }

                item.ChangeState();
                item.CreateImage();

                try
                {
                    if (item.State == ItemProcessingState.Closed)
                    {
                        // Setting Finished lets RefreshSelectedTime remove the tile about five
                        // seconds later.
                        item.Finished = DateTime.UtcNow;
                        _syncService.Finish(item.Order);
                    }
                    else
                    {
                        // Inside this branch result is true, so false is passed here.
                        _syncService.Update(item.Order, !result);
                    }
                }
                catch
                {
                    
                }       

            }
        }

        private async void HandleOnRemoveOrderRequested(object sender, IEnumerable<KitchenOrderLine> lines)
        {

            // The move is sent to the API whatever the order's state. The tile is only taken off
            // the screen when its state is already Removed.
            await _configService.GetKitchenApiService(_dependencyResolver).MoveOrder(lines.Select(x=>x.Line));

            var item = (KitchenOrder)sender;
            if (item.State == ItemProcessingState.Removed)
            {
                _allItems.Remove(item);
                Items.Remove(item);
                _syncService.Finish(item.Order);
                UpdatePages();
            }

        }

        /// <summary>
        /// Recomputes the page count after removals. It drops at most one trailing button per call
        /// and then refills Items from _allItems, without applying the filter.
        /// </summary>
        private void UpdatePages()
        {
            var selectedPage = Pages.FirstOrDefault(x => x.IsSelected);


            var pages = _allItems.Count / _pageSize + (_allItems.Count % _pageSize > 0 ? 1 : 0);
            var pageIndex = 0;
            // Example with 6 per page: when the count drops from 7 to 6, the needed pages fall
            // from 2 to 1, so "2" is removed. If "2" was selected, "1" becomes the selection and
            // index 0 is shown.
            if (pages < Pages.Count)
            {

                Pages.RemoveAt(Pages.Count - 1);
                var toSelect = Pages.FirstOrDefault(x => x.IsSelected);
                if (toSelect == null)
                    toSelect = Pages.LastOrDefault();
                if (toSelect != null)
                {
                    pageIndex = int.Parse(toSelect.Page) - 1;

                    toSelect.IsSelected = true;

                }
            }

            else
            {
                // Otherwise the page stays on the button that is currently selected.
                pageIndex = int.Parse(selectedPage.Page) - 1;
            }

            ResetItems(_allItems.Skip(pageIndex * _pageSize).Take(_pageSize));
        }

        private async void HandleOnOpenDetailRequested(object sender, EventArgs e)
        {

            var item = (KitchenOrder) sender;
            await Application.Current.MainPage.Navigation.PushModalAsync(new ItemModalPage(item));
        }

        /// <summary>
        /// Pushes orders reported by the sync service through the same AddItem path as LoadOrders.
        /// </summary>
        private void HandleOnOrdersLoaded(object sender, IEnumerable<KitchenOrderDto> orders)
        {
            if(orders != null)
                orders.ForEach(x => { AddItem(x); });
        }

        /// <summary>
        /// A failed save of the language is ignored, and the main page is rebuilt in either case.
        /// </summary>
        private async void Reset(string language)
        {
            try
            {
                _configService.Config.Language = language;
                await _configService.SaveAsync();
            }
            catch
            {
               
               
            }

            Application.Current.MainPage = new NavigationPage(new MainPageEx());
        }
    }
    
}
