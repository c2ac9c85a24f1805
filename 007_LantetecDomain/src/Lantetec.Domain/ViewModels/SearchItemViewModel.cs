/*
 * Backs an item search dialog that returns the chosen item as a SaleItemViewModel. InitializeAsync
 * caches item groups and subgroups and runs a first search. After that, changing the search text,
 * status, or any filter flag runs the search again. Each search first tries the text as a barcode
 * and falls back to a filtered repository search. The results are stored in Items, and stock
 * quantities are then filled in asynchronously from the BOS API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleModel;
using Xamarin.Forms;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ViewModels
{
    using System.Collections.ObjectModel;
    using QuabeZo.Shared.Models;
    using Services;
    using CommandFactory = Alvono.Forms.CommandFactory;

    /// <summary>
    /// The dialog's result is a new SaleItemViewModel built when OkCommand accepts an item.
    /// </summary>
    public class SearchItemViewModel : InputDialogViewModel<SaleItemViewModel>
    {
        private readonly IItemRepository _itemRepository;
        private readonly IGlobalState _globalState;
        private readonly IRepository<ItemGroup> _itemGroupRepository;
        private readonly IRepository<ItemSubGroup> _itemSubGroupRepository;
        private readonly ILogService _logService;
        private readonly BosApiService _bosApiService;

        /// <summary>
        /// Starts as true so the first search lists favourites. The SearchText setter also turns it
        /// on or off as text is typed or cleared.
        /// </summary>
        private bool _favorites = true;
        private bool _sendToKitchen;
        private bool _allowDiscount;
        private string _selectedStatus;
        /// <summary>
        /// Filled in InitializeAsync and only read by the search to fill in group names. They must
        /// be loaded before any search reaches the enrichment step.
        /// </summary>
        private IEnumerable<ItemGroup> _groups;
        private IEnumerable<ItemSubGroup> _subGroups;
        private string _searchText;
        private ICommand _searchCommand;
        private ICommand _itemInfoCommand;
        private ICommand _okCommand;
        private ObservableCollection<SaleItemViewModel> _items = new ObservableCollection<SaleItemViewModel>();


        public SearchItemViewModel(ILocalizer localizer,
            IItemRepository itemRepository,
            IGlobalState globalState,
            INavigationService dialogService,
            IRepository<ItemGroup> itemGroupRepository,
            IRepository<ItemSubGroup> itemSubGroupRepository,
            IBusyService busyService,
            ILogService logService,
            BosApiService bosApiService,
            CommandFactory commandFactory) : base(localizer)
        {
            _localizer = localizer;
            _itemRepository = itemRepository;
            _globalState = globalState;
            _itemGroupRepository = itemGroupRepository;
            _itemSubGroupRepository = itemSubGroupRepository;
            _logService = logService;
            _bosApiService = bosApiService;

            // Lists the translated name of every SaleItemStatus value. Index 0 is null, which
            // stands for "no status filter": when SelectedStatus is null, the search passes a null
            // status.
            Statuses = new List<string>();
            Statuses.AddRange(Enum.GetValues(typeof(SaleItemStatus))
                .OfType<SaleItemStatus?>()
                .Select(x => ConvertStatusToString(x)));
            Statuses.Insert(0, null);

            // An item whose status is BlockedByMd is ignored and the dialog stays open. Otherwise
            // the item is fetched again from the repository by ItemId, and a fresh view model is
            // set as Result before closing with true.
            OkCommand = commandFactory.CreateCommand<SearchItemViewModel>("Ok",
                param =>
                {
                    var si = (SaleItemViewModel)param;
                    if (si.SaleItem?.SaleItemStatus != SaleItemStatus.BlockedByMd)
                    {
                        Result = new SaleItemViewModel(_itemRepository.Get(si.SaleItem.ItemId).ToDomain());
                        CloseCommand.Execute(true);
                    }
                });

            // The parameter is unboxed as a long item id and matched against the current Items.
            // Location, price lines and sale channel come from global state, so the info page
            // shows values for the current terminal.
            ItemInfoCommand = commandFactory.CreateCommand<SearchItemViewModel>("ItemInfo",
                async itemId =>
                {
                    var saleLineInfo = new SaleLineInfoViewModel(Items.First(x => x.SaleItem.ItemId == (long)itemId).SaleItem,
                        bosApiService,
                        globalState.LocationId,
                        globalState.FallbackPriceLine,
                        globalState.DefaultPriceLineId,
                        globalState.SaleChannelId,
                        null,
                        null,
                        localizer,
                        logService,
                        commandFactory);

                    await dialogService.ShowModalPage<SaleLineInfoViewModel>(saleLineInfo);
                });

            SearchCommand = commandFactory.CreateCommand<SearchItemViewModel>("Search",
                async () =>
                {
                    try
                    {
                        // A cleared flag is sent as null rather than false. Each flag can only add
                        // a filter, not ask for its opposite.
                        bool? favorites = _favorites ? true : (bool?)null;
                        bool? sendToKitchen = _sendToKitchen ? true : (bool?)null;
                        string searchText = _searchText?.ToLowerInvariant();
                        SaleItemStatus? status = _selectedStatus == null ? (SaleItemStatus?)null : ConvertString(_selectedStatus);

                        // The raw text is tried as a barcode before any filtering, with an empty
                        // string turned into null. A barcode hit replaces Items with that one item
                        // and skips the filtered search entirely.
                        var (itemFound, _) = _itemRepository.GetItemByBarcode(_searchText == string.Empty ? null : _searchText, _globalState.LocationId, _globalState.DefaultPriceLineId, true);
                        if (itemFound != null)
                        {
                            Items = new ObservableCollection<SaleItemViewModel>
                            {
                                new SaleItemViewModel(itemFound.ToDomain()),
                            };
                            FillStockInfo();
                            return;
                        }

                        List<SaleItem> filtered = new List<SaleItem>();
                        // The repository search runs inside the busy service with the lowercased
                        // text, the status and the literal 20. The resulting domain items then get
                        // ItemGroupName and ItemSubGroupName from the cached lookups. An item with
                        // no matching subgroup keeps both names unset. A subgroup whose group is
                        // missing gets a null group name.
                        await busyService.BusyCallOnMainThread(async () =>
                        {
                            var items = await _itemRepository.SearchItems(favorites: favorites,
                                sendToKitchenScreen: sendToKitchen,
                                search: searchText,
                                status,
                                20);

                            filtered = items.Select(x => x.ToDomain()).ToList();
                            foreach (var item in filtered)
                            {
                                var subGroup = _subGroups.FirstOrDefault(x => x.ItemSubGroupId == item.ItemSubGroupId);
                                if (subGroup != null)
                                {
                                    var group = _groups.FirstOrDefault(x => x.ItemGroupId == subGroup.ItemGroupId);
                                    item.ItemGroupName = group?.Name;
                                    item.ItemSubGroupName = subGroup.Name;
                                }
                            }
                        });

                        // Assigning a new collection, rather than changing the existing one,
                        // raises one Items change for the whole result. Stock quantities follow
                        // later from FillStockInfo.
                        Items = new ObservableCollection<SaleItemViewModel>(filtered.Select(x => new SaleItemViewModel(x)));
                        FillStockInfo();
                    }
                    catch (Exception e)
                    {
                        _logService.Exception<SearchItemDialogViewModel>(e);
                    }
                });
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. The group and subgroup caches are
        /// loaded first because the search started on the next line reads them.
        /// </summary>
        public override Task InitializeAsync()
        {
            try
            {
                _groups = _itemGroupRepository.GetAll().ToList();
                _subGroups = _itemSubGroupRepository.GetAll().ToList();

                SearchCommand.Execute(null);
            }
            catch (Exception e)
            {
                _logService.Exception<SearchItemDialogViewModel>(e);
            }
            return Task.CompletedTask;
        }

        public List<string> Statuses { get; }

        public string SelectedStatus
        {
            get => _selectedStatus;
            set
            {
                // Equal values return early, so binding the same status again does not start
                // another search.
                if (string.Equals(_selectedStatus, value, StringComparison.Ordinal))
                {
                    return;
                }

                _selectedStatus = value;
                RaisePropertyChanged(nameof(SelectedStatus));
                SearchCommand.Execute(null);
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));

                // For example, typing "ab" only clears the favourites flag and does not search.
                // Typing "abc" searches without favourites. Clearing the text turns favourites
                // back on and searches again.
                _favorites = string.IsNullOrEmpty(value);
                if (_searchText?.Length >= 3)
                {
                    _favorites = false;
                    SearchCommand.Execute(null);
                }
                if (string.IsNullOrEmpty(_searchText))
                {
                    _favorites = true;
                    SearchCommand.Execute(null);
                }
            }
        }

        public bool Favorites
        {
            get => _favorites;
            set
            {
                if (_favorites == value)
                {
                    return;
                }

                _favorites = value;
                RaisePropertyChanged(nameof(Favorites));
                SearchCommand.Execute(null);
            }
        }

        public bool SendToKitchen
        {
            get => _sendToKitchen;
            set
            {
                if (_sendToKitchen == value)
                {
                    return;
                }

                _sendToKitchen = value;
                RaisePropertyChanged(nameof(SendToKitchen));
                SearchCommand.Execute(null);
            }
        }

        /// <summary>
        /// Changing this flag runs the search again, like the other filter flags.
        /// </summary>
        public bool AllowDiscount
        {
            get => _allowDiscount;
            set
            {
                if (_allowDiscount == value)
                {
                    return;
                }

                _allowDiscount = value;
                RaisePropertyChanged(nameof(AllowDiscount));
                SearchCommand.Execute(null);
            }
        }

        public ICommand SearchCommand
        {
            get => _searchCommand;
            private set
            {
                if (Equals(_searchCommand, value))
                {
                    return;
                }

                _searchCommand = value;
                RaisePropertyChanged(nameof(SearchCommand));
            }
        }

        public ICommand ItemInfoCommand
        {
            get => _itemInfoCommand;
            private set
            {
                if (Equals(_itemInfoCommand, value))
                {
                    return;
                }

                _itemInfoCommand = value;
                RaisePropertyChanged(nameof(ItemInfoCommand));
            }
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
                RaisePropertyChanged(nameof(OkCommand));
            }
        }

        /// <summary>
        /// Uses reference equality, so assigning a different collection always notifies, even if
        /// its contents are the same.
        /// </summary>
        public ObservableCollection<SaleItemViewModel> Items
        {
            get => _items;
            set
            {
                if (Equals(Items, value))
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// An async void method, so callers do not wait for it and the search finishes before
        /// quantities arrive. It requests stock for the ids of every item in Items at the current
        /// location. It then copies each returned quantity onto the item with the same id, and ids
        /// with no match are skipped. Any failure is only logged as a warning, so items keep their
        /// earlier quantities.
        /// </summary>
        private async void FillStockInfo()
        {
            try
            {
                var itemStocks = await _bosApiService.GetItemStockInfoAsync(_globalState.LocationId, Items.Select(x => x.SaleItem.ItemId));

                foreach (ItemStockDto itemStockDto in itemStocks)
                {
                    SaleItemViewModel selectedItem = Items.FirstOrDefault(x => x.SaleItem.ItemId == itemStockDto.ItemId);
                    if (selectedItem != null)
                    {
                        selectedItem.Quantity = itemStockDto.Quantity;
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Warning<SearchItemViewModel>(e.Message, nameof(FillStockInfo));
            }
        }

        /// <summary>
        /// A null status produces the empty string from ToString, which is then passed to the
        /// localizer as the key.
        /// </summary>
        private string ConvertStatusToString(SaleItemStatus? value)
        {
            return _localizer.Translate(value.ToString());
        }

        /// <summary>
        /// Maps a translated label back to a status by comparing it with each status's translation.
        /// A label that matches none of them falls back to Available.
        /// </summary>
        private SaleItemStatus ConvertString(string value)
        {
            if (value == _localizer.Translate(SaleItemStatus.Available.ToString()))
            {
                return SaleItemStatus.Available;
            }

            if (value == _localizer.Translate(SaleItemStatus.BlockedTemporarily.ToString()))
            {
                return SaleItemStatus.BlockedTemporarily;
            }

            if (value == _localizer.Translate(SaleItemStatus.BlockedToday.ToString()))
            {
                return SaleItemStatus.BlockedToday;
            }

            if (value == _localizer.Translate(SaleItemStatus.NotVisibleInSale.ToString()))
            {
                return SaleItemStatus.NotVisibleInSale;
            }

            if (value == _localizer.Translate(SaleItemStatus.BlockedByMd.ToString()))
            {
                return SaleItemStatus.BlockedByMd;
            }

            return SaleItemStatus.Available;
        }
    }
}
