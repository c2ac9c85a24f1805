/*
 * Opens the app's modal dialogs through the navigation service and returns the awaited view model,
 * so callers read the dialog's outcome from it. Most methods fill the view model in a setup
 * callback; the search dialog and the simple cash count form are built first and then shown. The
 * cash count flow is the most involved: GetCashcountEnter picks a notes-and-currency specification
 * dialog or a two-field form, depending on the global entry setting and on whether note
 * denominations are configured, and turns the result into a BalanceSummary. Note and currency
 * lists are built fresh on each call, from a constant and from the currency repository, and can be
 * prefilled from earlier values.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.ViewModels.Dialogs;
using Lantetec.Domain.Interfaces;
using System;
using System.Linq;
using Alvono.Forms.Extensions;
using Alvono.Base.Models;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket;
using Lantetec.Domain.Data;
using Lantetec.Domain.Models;
using Alvono.Base.Common.Enums;
using Xamarin.Forms;
using Alvono.Forms.Components;
using Alvono.Base.Extensions;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.Models.Cashcount;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Holds no state between calls beyond the injected services, so each dialog starts from the
    /// arguments it is given.
    /// </summary>
    public class ModalPageService : IModalPageService
    {
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly INavigationService _navigationService;
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;
        private readonly IMainThreadService _mainThreadService;
        private readonly IUserRepository _userRepository;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IGlobalStateConfig _globalStateConfig;

        public ModalPageService(ILocalizer localizer, INavigationService navigationService, IDialogService dialogService,
            IGlobalState globalState, ILogService logService, IMainThreadService mainThreadService, IUserRepository userRepository,
            IRepository<Currency> currencyRepository, IGlobalStateConfig globalStateConfig)
        {
            _dialogService = dialogService;
            _localizer = localizer;
            _navigationService = navigationService;
            _globalState = globalState;
            _logService = logService;
            _mainThreadService = mainThreadService;
            _userRepository = userRepository;
            _currencyRepository = currencyRepository;
            _globalStateConfig = globalStateConfig;
        }

        /// <summary>
        /// Builds one zero-quantity item per non-default currency and keeps the Currency in Object,
        /// so later code can cast it back for its ISO code, description and exchange rate. With no
        /// such currencies the list comes back empty.
        /// </summary>
        private List<QuantityItem> GetCurrencyList()
        {
            var specs = _currencyRepository.GetAll(c => !c.IsDefault).ToList();
            var currencyList = new List<QuantityItem>();
            if (specs.Count > 0)
            {
                specs.ForEach(c => { currencyList.Add(new QuantityItem { Quantity = 0, Name = c.Description, Object = c }); });
            }
            return currencyList;
        }

        /// <summary>
        /// Splits the configured note string on commas and trims spaces and the letters n and c
        /// from both ends of each entry. For example, " n0.50" becomes "0.50", then "0,50" under a
        /// culture whose decimal separator is a comma. The items are then sorted by UnitValue,
        /// highest first.
        /// </summary>
        private List<QuantityItem> GetNotesList()
        {
            var notesList = new List<QuantityItem>();
            var notes = GlobalConstants.CurrencyNotes.Split(',');
            var decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            notes.ForEach(c =>
            {
                notesList.Add(new QuantityItem { Quantity = 0, Name = c.Trim(' ', 'n', 'c').Replace(".", decimalSeparator) });
            });
            return notesList.OrderByDescending(c => c.UnitValue).ToList();
        }

        /// <summary>
        /// Only the title depends on forRestore; the flags and the current sale id are passed on
        /// unchanged for the dialog to use.
        /// </summary>
        public Task<TableSelectorDialogViewModel> ShowTableSelectorDialog(bool forRestore, bool allowMerge, Guid currentSaleGuid)
        {
            var title = forRestore ? _localizer.Translate("SelectTransactionForRestore") : _localizer.Translate("SelectTableForOnHold");
            return _navigationService.ShowModalPage<TableSelectorDialogViewModel>(x =>
            {
                x.DialogTitle = title;
                x.AllowMerge = allowMerge;
                x.CurrentSaleGuid = currentSaleGuid;
                x.ForRestore = forRestore;
            });
        }
        /// <summary>
        /// maxCount goes into TotalQuantity, so the default of 0 is what the dialog receives when
        /// no limit is given.
        /// </summary>
        public Task<SelectQuantityViewModel> ShowSelectQuantityMealsDialogPage(List<QuantityItem> items, string name, int maxCount = 0)
        {
            return _navigationService.ShowModalPage<SelectQuantityViewModel>(x =>
            {
                x.Items = new ObservableCollectionEx<QuantityItem>(items);
                x.DialogTitle = name;
                x.TotalQuantity = maxCount;
            });
        }
        /// <summary>
        /// A non-empty orders list pre-fills the results and a non-empty term pre-fills the search
        /// box; otherwise the dialog starts blank.
        /// </summary>
        public async Task<SelectOnlineOrderViewModel> ShowSearchOnlineOrder(List<OnlineOrder> orders = null, string searchTerm = null)
        {
            var res = await _navigationService.ShowModalPage<SelectOnlineOrderViewModel>(x =>
             {
                 x.DialogTitle = _localizer.Translate("SearchOnlineOrder");
                 if (orders != null && orders.Any())
                 {
                     x.SearchResult = new ObservableCollectionEx<OnlineOrder>(orders);
                 }
                 if (!string.IsNullOrEmpty(searchTerm))
                 {
                     x.SearchText = searchTerm;
                 }
             });

            // After a pick, the detail dialog's outcome replaces both the success flag and the
            // selected order. The caller therefore sees success only when both dialogs were
            // confirmed.
            if (res.DialogResultSuccess)
            {
                var onlineOrderResult = await this.ShowOnlineOrderDetail(res.SelectedOnlineOrder);
                res.DialogResultSuccess = onlineOrderResult.DialogResultSuccess;
                res.SelectedOnlineOrder = onlineOrderResult.OnlineOrder;
            }

            return res;
        }

        /// <summary>
        /// The order is read inside the setup callback, so it must not be null. The OK caption is a
        /// fixed string, not a translated key.
        /// </summary>
        public Task<OnlineOrderDetailViewModel> ShowOnlineOrderDetail(OnlineOrder onlineOrder)
        {
            return _navigationService.ShowModalPage<OnlineOrderDetailViewModel>(onlineOrderViewModel =>
             {
                 onlineOrderViewModel.DialogTitle = _localizer.Translate("OrderDetail");
                 onlineOrderViewModel.OnlineOrder = onlineOrder;
                 onlineOrderViewModel.OkText = onlineOrder.CanConfirm ? "Confirm" : "Reprint";
             });
        }

        /// <summary>
        /// Passes the date, item and package timeslot matching values straight to the timeslot
        /// dialog, with the item name as its title.
        /// </summary>
        public Task<SaleTimeslotViewModel> ShowSaleTimeslotDialogPage(DateTime dateTime, long itemNumber, string itemName, bool onlyOneDay = false, bool useUpdater = true, int? packageTimeSlotGroupId = null, int? timeslotIdToMatchPackageGroup = null)
        {

            return _navigationService.ShowModalPage<SaleTimeslotViewModel>(x =>
            {
                x.DialogTitle = itemName;
                x.ItemNumber = itemNumber;
                x.TimeSlotDate = dateTime;
                x.OnlyOneDay = onlyOneDay;
                x.PackageTimeSlotGroupId = packageTimeSlotGroupId;
                x.TimeslotIdToMatchPackageGroup = timeslotIdToMatchPackageGroup;
            });
        }

        /// <summary>
        /// Sets only the title and the items; maxCount is not passed to the dialog.
        /// </summary>
        public Task<SelectQuantityViewModel> ShowSelectOrderLinesQuantityDialogPage(List<QuantityItem> items, string name,
            int maxCount = 0)
        {
            return _navigationService.ShowModalPage<SelectQuantityViewModel>(x =>
            {
                x.DialogTitle = name;
                x.Items = new ObservableCollectionEx<QuantityItem>(items);
            });
        }

        /// <summary>
        /// The flag is handed to the dialog, which decides what checking the logged-in user means.
        /// </summary>
        public Task<AuthDialogViewModel> ShowAuthDialogPage(bool checkUserIsLoggedIn = false)
        {
            return _navigationService.ShowModalPage<AuthDialogViewModel>(x =>
            {
                x.CheckUserIsLoggedIn = checkUserIsLoggedIn;
            });
        }

        /// <summary>
        /// Adapts a typed search to the non-generic SearchDialogViewModel. Results are boxed to
        /// object, and the display mappings cast them back to T, so the dialog must only hold items
        /// from this search.
        /// </summary>
        public async Task<SearchDialogViewModel> ShowSearchDialogPage<T>(
            Func<string, Task<IList<T>>> searchFunctionAsync,
            Func<T, string> displayTextMapping = null,
            Func<T, string> displayNumberMapping = null,
            string title = null,
            bool callSearchOnStart = false)
        {
            var vm = new SearchDialogViewModel(
                async term =>
                {
                    // Each term typed in the dialog calls the caller's search function, and the
                    // result list is copied into a new list of objects.
                    var items = await searchFunctionAsync(term);
                    return items.Select(r => (object)r).ToList();
                },
                _localizer,
                _logService,
                _mainThreadService,
                o => displayTextMapping != null ? displayTextMapping((T)o) : o?.ToString(),
                o => displayNumberMapping?.Invoke((T)o),
                callSearchOnStart: callSearchOnStart)
            {
                // Without a display text mapping the item's ToString is shown. Without a number
                // mapping the number is null. A null title falls back to the translated "Search".
                DialogTitle = title ?? _localizer.Translate("Search")
            };

            return await _navigationService.ShowModalPage(vm);
        }

        public Task<BarcodeInputDialogViewModel> ShowBarcodeInputDialog()
        {
            return _navigationService.ShowModalPage<BarcodeInputDialogViewModel>(x =>
            {
                x.DialogTitle = _localizer.Translate("Barcode");
            });
        }

        /// <summary>
        /// The items are copied into a new observable collection, so the caller's list is not the
        /// collection the dialog binds to.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowQuantityItems(List<QuantityItem> items, string title = null, bool showTotal = false, View leftPanelView = null)
        {
            return _navigationService.ShowModalPage<QuantityItemsViewModel>(x =>
            {
                x.DialogTitle = title ?? _localizer.Translate("QuantityItems");
                x.Items = new ObservableCollectionEx<QuantityItem>(items);
                x.TotalIsVisible = showTotal;
                x.LeftPanelView = leftPanelView;
            });
        }

        /// <summary>
        /// Shows the non-default currencies with zero quantities under the currency specification
        /// title.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowSpecificationCurrency()
        {
            var notesList = GetCurrencyList();
            return ShowQuantityItems(notesList, _localizer.Translate("SpecificationCurrency"));
        }

        /// <summary>
        /// Shows the note denominations with a total and the specification side panel, titled with
        /// the primary currency's short name.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowSpecificationEur()
        {
            var notesList = GetNotesList();
            return ShowQuantityItems(notesList, _localizer.Translate("Specification", GlobalConstants.CurrencyShortName), true, new SpecificationEurView());
        }

        /// <summary>
        /// Both dialog titles share the caller's base title, for example "Cashcount - " followed by
        /// the translated section name.
        /// </summary>
        public Task<SpecificationCurrencyEurViewModel> ShowSpecificationCurrencyEur(string baseTitle, BalanceSummary defaultValues)
        {
            Func<string, string> getTitle = (string s) => $"{baseTitle} - {s}";
            var primaryList = GetNotesList();
            var currencyList = GetCurrencyList();

            // Prefill matches notes by unit value and currencies by ISO code. Entries with no
            // match are ignored, and a later entry for the same key overwrites an earlier one.
            if (defaultValues != null)
            {
                defaultValues.PrimarySpecification.ForEach(ps =>
                {
                    var ql = primaryList.FirstOrDefault(pl => pl.UnitValue == ps.Unit);
                    if (ql != null)
                        ql.Quantity = ps.Qty;
                });
                defaultValues.CashTotals.ForEach(ct =>
                {
                    var ql = currencyList.FirstOrDefault(cl => ((Currency)cl.Object).IsoCode == ct.IsoCode);
                    if (ql != null)
                        ql.Quantity = ct.CurrencyAmount;
                });
            }

            // The prepared lists are loaded into the view model's own Result collections with
            // ReplaceRange rather than assigned.
            return _navigationService.ShowModalPage<SpecificationCurrencyEurViewModel>(x =>
            {
                x.LeftPanelView = new SpecificationEurView {BackgroundColor = Color.White};
                x.Result.CurrencyList.ReplaceRange(currencyList);
                x.Result.EurList.ReplaceRange(primaryList);
                x.TitleCurrency = getTitle(_localizer.Translate("SpecificationCurrency"));
                x.TitleEur = getTitle(_localizer.Translate("Specification", GlobalConstants.CurrencyShortName));
            });
        }

        /// <summary>
        /// Returns null when the dialog is cancelled; otherwise a BalanceSummary built from
        /// whichever dialog was shown.
        /// </summary>
        public async Task<BalanceSummary> GetCashcountEnter(bool forceSimpleInput = false, string title = null,
            string subtitle = null, BalanceSummary defaultValues = null)
        {
            // The note dialog is used only when simple input is not forced and the global setting
            // is NOTES.
            var showNotesList = !forceSimpleInput && _globalState.CashcountEntry == CashcountEntryEnum.NOTES;
            var titleText = title ?? _localizer.Translate("Cashcount");
            BalanceSummary cashcountTotals = null;

            // If no note denominations are configured, the flow falls back to the simple amount
            // form even when the setting is NOTES.
            if (showNotesList && !string.IsNullOrWhiteSpace(GlobalConstants.CurrencyNotes))
            {
                var result = await ShowSpecificationCurrencyEur(titleText, defaultValues);
                if (result.Result.Success)
                {
                    cashcountTotals = new BalanceSummary();
                    //specification eur list
                    result.Result.EurList.Where(s => s.Quantity != 0).ForEach(s =>
                    {
                        // Denominations left at zero are skipped, and the quantity is cast to int,
                        // which drops any fraction.
                        cashcountTotals.PrimarySpecification.Add(new PrimarySpecification { Unit = s.UnitValue, Qty = (int)s.Quantity });
                    });
                    //specification currency eur list add
                    decimal totalEurAmount = cashcountTotals.PrimarySpecification.Any()
                        ? cashcountTotals.PrimarySpecification.Sum(s => (decimal)s.Qty * s.Unit)
                        : 0;
                    // A line for the primary currency is always added, even when its total is 0.
                    // Its total is the sum of count times unit; for example, three 20 notes and
                    // one 50 note give 110.
                    cashcountTotals.CashTotals.Add(new CurrencySpecification
                    {
                        IsoCode = GlobalConstants.CurrencyShortName,
                        Description = GlobalConstants.CurrencyShortName,
                        Amount = totalEurAmount,
                        CurrencyAmount = totalEurAmount,
                    });
                    //specification currency list
                    result.Result.CurrencyList.Where(s => s.Quantity != 0).ForEach(s =>
                    {
                        // Each non-zero currency row keeps the entered foreign amount as
                        // CurrencyAmount.
                        var currency = (Currency)s.Object;
                        var currencySpecification = new CurrencySpecification
                        {
                            IsoCode = currency.IsoCode,
                            Description = currency.Description,
                            CurrencyAmount = s.Quantity,
                        };
                        // With an exchange rate of 0, Amount is not set. Otherwise it is the
                        // converted value rounded to two decimals with Math.Round's default
                        // banker's rounding; for example, 100 at 0.0875 gives 8.75.
                        if (currency.ExchangeRate != 0)
                        {
                            currencySpecification.Amount = Math.Round(currencySpecification.CurrencyAmount * currency.ExchangeRate, 2);
                        }
                        cashcountTotals.CashTotals.Add(currencySpecification);
                    });
                }
            }
            else
            {
                var subtitleText = subtitle ?? _localizer.Translate("BalanceEnterAmount");
                var viewModel = new ItemFormFieldsDialogViewModel(_localizer)
                {
                    DialogTitle = titleText
                };
                // The numeric amount field is added first, so it sits at index 0, which the result
                // code depends on.
                viewModel.Items.Add(new InputItemFormField(_localizer, FormFieldType.Numeric, subtitleText, 1));
                // The second field is a remark for forced simple input and a sealbag entry
                // otherwise; its text becomes SummaryText.
                viewModel.Items.Add(new InputItemFormField(_localizer, FormFieldType.Text, forceSimpleInput ? _localizer.Translate("Remark") : _localizer.Translate("Sealbag"), 2, true));

                var singleResult = await _navigationService.ShowModalPage<ItemFormFieldsDialogViewModel>(viewModel);
                if (singleResult.DialogResultSuccess)
                {
                    // The fields are read back by index in the order they were added: index 1 for
                    // the text and index 0 for the amount passed to InitFromPrimary.
                    cashcountTotals = new BalanceSummary { SummaryText = singleResult.Items[1].Value };
                    cashcountTotals.InitFromPrimary(singleResult.Items[0].Value.ParseDecimal().Value);
                }
            }

            return cashcountTotals;
        }
    }

    public static class ParameterHelperService
    {
        /// <summary>
        /// Accepts a boxed long, a boxed int or a numeric string. For example, "42" gives 42, while
        /// "abc", a boxed short or null give null.
        /// </summary>
        public static long? GetItemIdFromParameter(object parameter)
        {
            if (parameter is long longId)
                return longId;

            if (parameter is int intId)
                return intId;

            if (parameter is string strId && long.TryParse(strId, out long parsedId))
                return parsedId;

            return null;
        }
    }
}
