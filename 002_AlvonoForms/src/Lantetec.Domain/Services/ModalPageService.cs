/*
 * Opens the app's modal dialogs through the navigation service and, for cash counts, turns what
 * the user enters into a BalanceSummary. Most public methods build an init action that fills the
 * dialog's view model before the page is shown, and return the navigation task whose view model
 * the caller reads afterwards, for example its DialogResultSuccess. GetBalanceSummary chooses
 * between two paths: a specification dialog built from the configured note list and the
 * non-default currencies, or a simple form with an amount and an optional text field. Both lists
 * are rebuilt on every call, so no dialog state is kept between calls.
 */
namespace Lantetec.Domain.Services
{
    using Alvono.Base;
    using Alvono.Base.Base.Enums;
    using Alvono.Base.Base.Extensions;
    using Alvono.Base.PosTicket;
    using Alvono.Forms.Models;
    using Alvono.Forms.Updater;
    using Alvono.Forms.ViewModels.Modal;
    using Alvono.Forms.Views.Modal;
    using Domain.Data;
    using Domain.Database;
    using Domain.Exceptions;
    using Domain.Extensions;
    using Domain.Interfaces;
    using Domain.Models;
    using Domain.Models.Cashcount;
    using Domain.Repositories;

    using Domain.Ticketing;
    using Domain.ViewModels;
    using Domain.ViewModels.Dialogs;
    using Alvono.Forms.Components;
    using Alvono.Forms.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Lantetec.Domain.Services.Enums;

    /// <summary>
    /// Has no state of its own beyond the injected services.
    /// </summary>
    public class ModalPageService : IModalPageService
    {
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly INavigationService _navigationService;
        private readonly IGlobalState _globalState;
        private readonly IBusyService _busyService;
        private readonly ILogService _logService;
        private readonly IMainThreadService _mainThreadService;
        private readonly IUserRepository _userRepository;
        private readonly ICommandFactory _commandFactory;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IGlobalStateConfig _globalStateConfig;

        public ModalPageService(
            ILocalizer localizer,
            INavigationService navigationService,
            IDialogService dialogService,
            IGlobalState globalState,
            IBusyService busyService,
            ILogService logService,
            IMainThreadService mainThreadService,
            IUserRepository userRepository,
            ICommandFactory commandFactory,
            IRepository<Currency> currencyRepository,
            IGlobalStateConfig globalStateConfig)
        {
            _dialogService = dialogService;
            _localizer = localizer;
            _navigationService = navigationService;
            _globalState = globalState;
            _busyService = busyService;
            _logService = logService;
            _mainThreadService = mainThreadService;
            _userRepository = userRepository;
            _commandFactory = commandFactory;
            _currencyRepository = currencyRepository;
            _globalStateConfig = globalStateConfig;
        }

        /// <summary>
        /// Builds one zero-quantity row per non-default currency and keeps the Currency object on
        /// the row, because later code matches rows by IsoCode and reads ExchangeRate from it. If
        /// no such currency exists, the result is an empty list.
        /// </summary>
        private List<QuantityItem> GetCurrencyList()
        {
            var currList = _currencyRepository.GetAll(c => !c.IsDefault).ToList();
            var viewModel = new List<QuantityItem>();

            if (currList.Count > 0) 
            {
                currList.ForEach(c =>
                {
                    viewModel.Add(new QuantityItem { Quantity = 0m, Name = c.Description, Currency = c });
                });
            }

            return viewModel;
        }

        /// <summary>
        /// Makes one zero-quantity row per comma-separated entry in GlobalConstants.CurrencyNotes
        /// and returns them sorted by UnitValue, largest first.
        /// </summary>
        private List<QuantityItem> GetNotesList()
        {
            var viewModel = new List<QuantityItem>();
            var notes = GlobalConstants.CurrencyNotes.Split(',');
            var separator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Trim removes only leading and trailing spaces, 'n' and 'c' characters, and each '.'
            // becomes the current culture's decimal separator. For example, "c0.5 " becomes "0,5"
            // under a culture that uses a comma.
            notes.ForEach(c => viewModel.Add(new QuantityItem { Quantity = 0m, Name = c.Trim(new[] { ' ', 'n', 'c' }).Replace(".", separator) }));
            return viewModel.OrderByDescending(c => c.UnitValue).ToList();
        }

        /// <summary>
        /// The restore title is the default, and forRestore false switches to the on-hold title.
        /// The same flag is also passed to the view model, so the dialog itself knows which mode it
        /// is in.
        /// </summary>
        public Task<TableSelectorDialogViewModel> ShowTableSelectorDialog(bool forRestore, bool allowMerge, Guid currentSaleGuid) 
        {
            var title = _localizer.Translate("SelectTransactionForRestore");
            if (!forRestore) {
                title = _localizer.Translate("SelectTableForOnHold");
            }

            // Runs on the new view model before the page is shown, which is the pattern most
            // methods here follow.
            Action<TableSelectorDialogViewModel> initFunc = x =>
            {
                x.DialogTitle = title;
                x.AllowMerge = allowMerge;
                x.CurrentSaleGuid = currentSaleGuid;
                x.ForRestore = forRestore;
            };

            return _navigationService.ShowModalPage<TableSelectorDialogViewModel>(initFunc);
        }

        /// <summary>
        /// A maxCount of 0 (the default) is passed on unchanged as TotalQuantity.
        /// </summary>
        public Task<SelectQuantityViewModel> ShowSelectQuantityMealsDialogPage(List<QuantityItem> items, string name, int maxCount = 0)
        {
            Action<SelectQuantityViewModel> initFunc = x =>
            {
                x.Items = new ObservableCollectionEx<QuantityItem>(items);
                x.DialogTitle = name;
                x.TotalQuantity = maxCount;
            };
            return _navigationService.ShowModalPage<SelectQuantityViewModel>(initFunc);
        }

        /// <summary>
        /// Chains two dialogs: the search list, then, if an order was picked, its detail view.
        /// </summary>
        public async Task<SelectOnlineOrderViewModel> ShowSearchOnlineOrder(List<OnlineOrder> orders = null, string searchTerm = null)
        {
            var selectOnlineOrderViewModel = await _navigationService.ShowModalPage<SelectOnlineOrderViewModel>(x =>
            {
                x.DialogTitle = _localizer.Translate("SearchOnlineOrder");

                // Prefilled results and search text are set only when they are non-empty, so
                // otherwise the view model keeps its own defaults.
                if (orders != null && orders.Any())
                {
                    x.SearchResult = new ObservableCollectionEx<OnlineOrder>(orders);
                }

                if (!string.IsNullOrEmpty(searchTerm))
                {
                    x.SearchText = searchTerm;
                }
            });

            // The detail dialog's outcome overwrites the search result's success flag and selected
            // order. The caller therefore sees success only if the user also confirmed in the
            // detail dialog, and it gets the order object that the detail view returned.
            if (selectOnlineOrderViewModel.DialogResultSuccess) 
            {
                var onlineOrderDetail = await ShowOnlineOrderDetail(selectOnlineOrderViewModel.SelectedOnlineOrder);
                selectOnlineOrderViewModel.DialogResultSuccess = onlineOrderDetail.DialogResultSuccess;
                selectOnlineOrderViewModel.SelectedOnlineOrder = onlineOrderDetail.OnlineOrder;
            }

            return selectOnlineOrderViewModel;
        }

        /// <summary>
        /// onlineOrder is dereferenced inside the init action, so a null order fails when the page
        /// is initialised rather than at this call.
        /// </summary>
        public Task<OnlineOrderDetailViewModel> ShowOnlineOrderDetail(OnlineOrder onlineOrder)
        {
            Action<OnlineOrderDetailViewModel> initFunc = onlineOrderViewModel =>
            {
                onlineOrderViewModel.DialogTitle = _localizer.Translate("OrderDetail");
                onlineOrderViewModel.OnlineOrder = onlineOrder;
                // The OK button reads "Confirm" for orders that can still be confirmed and
                // "Reprint" for all others.
                onlineOrderViewModel.OkText = onlineOrder.CanConfirm ? "Confirm" : "Reprint";
            };
            return _navigationService.ShowModalPage<OnlineOrderDetailViewModel>(initFunc);
        }

        /// <summary>
        /// Passes every argument straight to the timeslot view model. The package group values stay
        /// null unless given.
        /// </summary>
        public Task<SaleTimeslotViewModel> ShowSaleTimeslotDialogPage(DateTime dateTime, long itemNumber, string itemName, bool onlyOneDay = false, bool useUpdater = true, int? packageTimeSlotGroupId = null, int? timeslotIdToMatchPackageGroup = null)
        {
            Action<SaleTimeslotViewModel> func = x =>
            {
                x.DialogTitle = itemName;
                x.ItemNumber = itemNumber;
                x.TimeSlotDate = dateTime;
                x.OnlyOneDay = onlyOneDay;
                x.PackageTimeSlotGroupId = packageTimeSlotGroupId;
                x.TimeslotIdToMatchPackageGroup = timeslotIdToMatchPackageGroup;
            };
            return _navigationService.ShowModalPage<SaleTimeslotViewModel>(func);
        }

        /// <summary>
        /// Sets only the title and the items on the shared quantity view model, so TotalQuantity
        /// keeps whatever the view model starts with.
        /// </summary>
        public Task<SelectQuantityViewModel> ShowSelectOrderLinesQuantityDialogPage(List<QuantityItem> items, string name, int maxCount = 0)
        {
            return _navigationService.ShowModalPage<SelectQuantityViewModel>(
                x =>
                {
                    x.DialogTitle = name;
                    x.Items = new ObservableCollectionEx<QuantityItem>(items);
                });
        }

        /// <summary>
        /// With the default false, the dialog is told not to check whether a user is already logged
        /// in.
        /// </summary>
        public Task<AuthDialogViewModel> ShowAuthDialogPage(bool checkUserIsLoggedIn = false)
        {
            Action<AuthDialogViewModel> func = x =>
            {
                x.CheckUserIsLoggedIn = checkUserIsLoggedIn;
            };
            return _navigationService.ShowModalPage<AuthDialogViewModel>(func);
        }

        /// <summary>
        /// Builds the view model directly instead of through an init action, because its
        /// constructor needs the search and display delegates. The typed search function is wrapped
        /// into one that returns a list of objects. The display mappings cast each object back to
        /// T. Without a mapping, the text falls back to ToString (null for a null item) and the
        /// number to null.
        /// </summary>
        public async Task<SearchDialogViewModel> ShowSearchDialogPage<T>(
            Func<string, Task<IList<T>>> searchFunctionAsync,
            Func<T, string> displayTextMapping = null,
            Func<T, string> displayNumberMapping = null,
            string title = null,
            bool callSearchOnStart = false)
        {
            var viewModel = new SearchDialogViewModel(async term => (await searchFunctionAsync(term)).Select(r => (object)r).ToList(),
                _localizer,
                _commandFactory,
                _logService,
                _mainThreadService,
                _busyService,
                (object o) => displayTextMapping != null ? displayTextMapping((T)o) : o?.ToString(),
                (object o) => displayNumberMapping != null ? displayNumberMapping((T)o) : null,
                callSearchOnStart: callSearchOnStart)
            {
                // A null title falls back to the translated "Search".
                DialogTitle = title ?? _localizer.Translate("Search")
            };

            return await _navigationService.ShowModalPage(viewModel);
        }

        public Task<BarcodeInputDialogViewModel> ShowBarcodeInputDialog()
        {
            Action<BarcodeInputDialogViewModel> func = x =>
            {
                x.DialogTitle = _localizer.Translate("Barcode");
            };
            return _navigationService.ShowModalPage<BarcodeInputDialogViewModel>(func);
        }

        /// <summary>
        /// A null items list becomes an empty collection, so the dialog always gets a collection to
        /// bind to.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowQuantityItems(List<QuantityItem> items, string title = null, bool showTotal = false, object leftPanelView = null)
        {
            Action<QuantityItemsViewModel> func = x =>
            {
                x.DialogTitle = title ?? _localizer.Translate("QuantityItems");
                x.Items = new ObservableCollectionEx<QuantityItem>(items ?? new List<QuantityItem>());
                x.TotalIsVisible = showTotal;
                x.LeftPanelView = leftPanelView;
            };
            return _navigationService.ShowModalPage<QuantityItemsViewModel>(func);
        }

        /// <summary>
        /// Shows the non-default currencies without a total and without a left panel.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowSpecificationCurrency()
        {
            var currList = GetCurrencyList();
            return ShowQuantityItems(currList, _localizer.Translate("SpecificationCurrency"));
        }

        /// <summary>
        /// Shows the note list with a visible total and the SpecificationEurView beside it. The
        /// title is translated with the short currency name as argument.
        /// </summary>
        public Task<QuantityItemsViewModel> ShowSpecificationEur()
        {
            var noteList = GetNotesList();
            return ShowQuantityItems(noteList, _localizer.Translate("Specification", GlobalConstants.CurrencyShortName), true, new SpecificationEurView());
        }

        /// <summary>
        /// Builds both lists and, if defaultValues is given, prefills them before the single dialog
        /// shows them together.
        /// </summary>
        public Task<SpecificationCurrencyEurViewModel> ShowSpecificationCurrencyEur(string baseTitle, BalanceSummary defaultValues)
        {
            // Gives titles like "Cashcount - " followed by the translated section name when
            // baseTitle is "Cashcount".
            string getTitle(string s) => $"{baseTitle} - {s}";
            var primaryList = GetNotesList();
            var currencyList = GetCurrencyList();

            if (defaultValues != null)
            {
                // Each saved note line is matched to the first row with an equal UnitValue, and
                // each saved currency to the first row with the same IsoCode. Entries with no
                // matching row are ignored.
                defaultValues.PrimarySpecification.ForEach(ps => 
                {
                    var pItem = primaryList.FirstOrDefault(pl => pl.UnitValue == ps.Unit);
                    if (pItem != null) 
                    {
                        pItem.Quantity = ps.Qty;
                    }
                });

                defaultValues.CashTotals.ForEach(ct=>
                {
                    var cItem = currencyList.FirstOrDefault(cl => cl.Currency?.IsoCode == ct.IsoCode);
                    if (cItem != null)
                    {
                        cItem.Quantity = ct.CurrencyAmount;
                    }
                });
            }

            // The lists are copied into the view model's Result collections with ReplaceRange.
            // GetBalanceSummary later reads the user's quantities back from those same
            // collections.
            Action<SpecificationCurrencyEurViewModel> func = x =>
            {
                x.LeftPanelView = new SpecificationEurView { BackgroundColor = Xamarin.Forms.Color.White };
                x.Result.CurrencyList.ReplaceRange(currencyList);
                x.Result.EurList.ReplaceRange(primaryList);
                x.TitleCurrency = getTitle(_localizer.Translate("SpecificationCurrency"));
                x.TitleEur = getTitle(_localizer.Translate("Specification", GlobalConstants.CurrencyShortName));
            };
            return _navigationService.ShowModalPage<SpecificationCurrencyEurViewModel>(func);
        }

        /// <summary>
        /// Returns null when the user cancels the dialog, or when a mandatory deposit remark is
        /// cancelled. Otherwise it returns the totals built from whichever input path was used.
        /// </summary>
        public async Task<BalanceSummary> GetBalanceSummary(bool isDeposit, bool forceSimpleInput = false, string title = null, string subtitle = null, BalanceSummary defaultValues = null)
        {
            // The specification path needs three things: forceSimpleInput must be false, the
            // configured cash count entry must be Specification, and the note list must not be
            // blank. If any of them fails, the simple form is used.
            var withSpecification = !forceSimpleInput &&_globalState.CashcountEntry == CashcountEntryEnum.Specification;
            var newTitle = title ?? _localizer.Translate("Cashcount");
            BalanceSummary cashcountTotals = null;
            if (withSpecification && !string.IsNullOrWhiteSpace(GlobalConstants.CurrencyNotes))
            {
                var result = await ShowSpecificationCurrencyEur(newTitle, defaultValues);
                if (result.Result.Success)
                {
                    cashcountTotals = new BalanceSummary();
                    // Only notes with a non-zero quantity are kept, and the quantity is cast to
                    // int, so any fractional part is dropped.
                    result.Result.EurList
                        .Where(s => s.Quantity != 0)
                        .ForEach(s =>
                        {
                            cashcountTotals.PrimarySpecification.Add(new PrimarySpecification { Unit = s.UnitValue, Qty = (int)s.Quantity });
                        });

                    // The local cash total is the sum of quantity times unit. For example, 2 × 50
                    // plus 3 × 10 gives 130. It is added below even when it is 0.
                    var totalAmountPrimaryString = cashcountTotals.PrimarySpecification.Any() ? cashcountTotals.PrimarySpecification.Sum(s => s.Qty * s.Unit) : 0;

                    // The local currency entry gets the same figure as Amount and as
                    // CurrencyAmount, since no conversion applies to it.
                    cashcountTotals.CashTotals.Add(new CurrencySpecification
                    {
                        IsoCode = GlobalConstants.CurrencyShortName,
                        Description = GlobalConstants.CurrencyShortName,
                        Amount = totalAmountPrimaryString,
                        CurrencyAmount = totalAmountPrimaryString
                    });                    

                    // For each foreign currency with a non-zero quantity, the entered figure is
                    // stored as CurrencyAmount.
                    result.Result.CurrencyList
                        .Where(s => s.Quantity != 0)
                        .ForEach(s =>
                        {
                            var curr = s.Currency;
                            var add = new CurrencySpecification
                            {
                                IsoCode = curr.IsoCode,
                                Description = curr.Description,
                                CurrencyAmount = s.Quantity
                            };
                            // Amount is converted only when the currency has a non-zero exchange
                            // rate, rounded to 2 decimals. For example, 100 at a rate of 1.0837
                            // gives 108.37. With a zero rate, Amount keeps its default value.
                            if (curr.ExchangeRate != default)
                            {
                                add.Amount = Math.Round(add.CurrencyAmount * curr.ExchangeRate, 2);
                            }

                            cashcountTotals.CashTotals.Add(add);
                        });

                    // Deposits ask for a remark after the specification dialog whenever it is
                    // configured as optional or mandatory.
                    if (isDeposit)
                    {
                        var isMandatory = _globalState.AskDepositRemark == AskDepositRemarkEnum.MandatoryField;
                        if (isMandatory || _globalState.AskDepositRemark == AskDepositRemarkEnum.OptionalField)
                        {
                            var textResult = await _dialogService.GetStringInput(
                                title: _localizer.Translate("Remark"),
                                acceptText: "OK",
                                cancelText: "Cancel",
                                required: isMandatory);
                            // Cancelling a mandatory remark discards the whole count by returning
                            // null. For an optional remark, whatever Value the dialog returned is
                            // stored.
                            if (isMandatory && !textResult.Success)
                                return null;

                            cashcountTotals.SummaryText = textResult.Value;
                        }
                    }
                }
            }
            else
            {
                // Simple path: a one-page form whose first field carries the subtitle text and
                // whose second, when present, is a text field.
                var newSubtitle = subtitle ?? _localizer.Translate("BalanceEnterAmount");
                var viewModel = new ItemFormFieldsDialogViewModel(_localizer)
                {
                    DialogTitle = newTitle
                };
                viewModel.Items.Add(new InputItemFormField(_localizer, _globalState, FormFieldType.Subtitle, newSubtitle, 1));

                // Non-deposits always get the second field. Deposits get it only when a remark is
                // asked for.
                var askSealbagOrDepositRemark = isDeposit && (_globalState.AskDepositRemark == AskDepositRemarkEnum.OptionalField || _globalState.AskDepositRemark == AskDepositRemarkEnum.MandatoryField);
                if (!isDeposit || askSealbagOrDepositRemark)
                {
                    var isMandatory = isDeposit && _globalState.AskDepositRemark == AskDepositRemarkEnum.MandatoryField;
                    // The label is "Remark" when simple input was forced and "Sealbag" otherwise.
                    // The last argument is the negation of isMandatory, which is true only for
                    // deposits with a mandatory remark.
                    viewModel.Items.Add(new InputItemFormField(_localizer, _globalState, FormFieldType.Text, forceSimpleInput ? _localizer.Translate("Remark") : _localizer.Translate("Sealbag"), 2, !isMandatory));
                }

                var result = await _navigationService.ShowModalPage(viewModel);

                if (result.DialogResultSuccess)
                {
                    // A second field exists only when it was added above, so a count of 2 means
                    // its value is the remark or sealbag text. Otherwise SummaryText stays null.
                    cashcountTotals = new BalanceSummary
                    {
                        SummaryText = result.Items.Count == 2 ? result.Items[1].Value : null
                    };
                    // The first field's value is parsed as a decimal and passed to InitFromPrimary
                    // as the total in the local currency.
                    cashcountTotals.InitFromPrimary(GlobalConstants.ParseDecimal(result.Items[0].Value).Value);
                }
            }
            // Stays null when the dialog on either path was not completed successfully.
            return cashcountTotals;
        }
    }
}
