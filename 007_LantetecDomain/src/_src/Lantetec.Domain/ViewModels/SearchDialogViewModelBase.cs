/*
 * Provides a selectable list dialog that fills itself by running a caller-supplied search function
 * on the text the user types. Each text change calls Search, which first applies the
 * minimum-length rule. Search then keeps searches from overlapping by using IsBusy plus a single
 * pending flag, and runs the function through the main-thread service. The results are mapped to
 * SelectListItem entries via the display mappings; the first one is preselected and ListIsEmpty is
 * updated. An optional extra button appears only when ButtonText is non-empty and runs
 * ButtonFunction.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Lantetec.Domain.ViewModels
{
    public class SearchDialogViewModelBase<TResult> : SelectDialogViewModel<TResult>
    {
        public IMainThreadService MainThreadService { get; }
        public ICommand SearchCommand { get; }

        protected ILogService _logService;
        protected Func<string, System.Threading.Tasks.Task<IList<TResult>>> SearchFunctionAsync;
        private string _placeholderText;
        private bool _listIsEmpty;
        private string _buttonText;
        private Func<TResult> _buttonFunction;
        /// <summary>
        /// By default the display text is the item's ToString. The number column defaults to null.
        /// </summary>
        private readonly Func<TResult, string> _displayTextMapping = (t) => t.ToString();
        private Func<TResult, string> _displayNumberMapping = (n) => null;
        /// <summary>
        /// Starting from an empty string rather than null lets Search read SearchText.Length before
        /// the user types anything.
        /// </summary>
        private string _searchText = "";
        private int _searchCharCount = 1;
        /// <summary>
        /// Records that a search was asked for while another was running; at most one rerun is
        /// remembered.
        /// </summary>
        private bool _searchPending;

        public SearchDialogViewModelBase(
            Func<string, System.Threading.Tasks.Task<IList<TResult>>> searchFunctionAsync, 
            ILocalizer localizer, 
            ILogService logService,
            IMainThreadService mainThreadService,
            Func<TResult, string> displayTextMapping = null,
            Func<TResult, string> displayNumberMapping = null, 
            string buttonText = null, 
            Func<TResult> buttonFunction = null,
            bool callSearchOnStart = false) : base(localizer)
        {
            _logService = logService;
            MainThreadService = mainThreadService;
            SearchCommand = new Command(() => Search());
            // Choosing an item closes the dialog with success at once.
            ItemSelectedCommand = new Command(() => Close(true));
            SearchFunctionAsync = searchFunctionAsync;

            if (displayTextMapping != null)
            {
                _displayTextMapping = displayTextMapping;
            }

            if (displayNumberMapping != null)
            {
                _displayNumberMapping = displayNumberMapping;
            }

            ButtonText = buttonText;
            ButtonFunction = buttonFunction;
            // The button function's return value is discarded, and with no function the button
            // does nothing.
            ButtonCommand = new Command(() => ButtonFunction?.Invoke());

            if (callSearchOnStart)
            {
                // A count of 0 turns off the length check, so the empty initial text still
                // searches right away from inside the constructor.
                SearchCharCount = 0;
                Search();
            }
        }

        public string SearchText
        {
            get => _searchText;

            set
            {
                if (string.Equals(_searchText, value, StringComparison.Ordinal)) return;
                _searchText = value;
                // The search is started before PropertyChanged for SearchText is raised.
                OnSearchTextChanged();
                RaisePropertyChanged();
            }
        }

        private IList<SelectListItem> Map(IList<TResult> items)
        {
            // One entry per result: display text, the result object itself, and the display
            // number. A null list makes Select throw, which the caller's catch logs.
            return items.Select(i => new SelectListItem(_displayTextMapping(i), i, _displayNumberMapping(i))).ToList();
        }

        /// <summary>
        /// Sökningen utförs endast om antal inmatade tecken är minst angivet värde
        /// </summary>
        public int SearchCharCount
        {
            get => _searchCharCount;
            set
            {
                if (_searchCharCount == value) return;
                _searchCharCount = value;
                RaisePropertyChanged();
            }
        }

        System.Threading.Tasks.Task Search()
        {
            try
            {
                // Example: with SearchCharCount 3, "ab" only clears Items and "abc" searches. With
                // 0 every text searches, including "". This early exit leaves ListIsEmpty
                // unchanged.
                if (SearchCharCount > 0 && SearchText.Length < SearchCharCount)
                {
                    Items.Clear();
                    return System.Threading.Tasks.Task.CompletedTask;
                }

                // Several changes while busy collapse into one rerun, and that rerun reads the
                // latest SearchText.
                if (IsBusy)
                {
                    _searchPending = true;
                    return System.Threading.Tasks.Task.CompletedTask;
                }

                // IsBusy is set before dispatching, so requests that arrive while the main-thread
                // call is still queued also become pending.
                IsBusy = true;
                RaisePropertyChanged(nameof(IsEnabledSearch));
                return MainThreadService.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        IsBusy = true;
                        IList<SelectListItem> mapped = null;
                        // With no search function, awaiting the null task throws, and the catch
                        // below logs it.
                        IList<TResult> result = await SearchFunctionAsync?.Invoke(SearchText);
                        mapped = Map(result);

                        if (mapped != null && mapped.Count > 0)
                        {
                            ValidationMessage = "";
                            Items.ReplaceRange(mapped);
                            // Preselecting the first result makes IsValid true without the user
                            // tapping an item.
                            SelectedItem = Items.FirstOrDefault();
                            ListIsEmpty = false;
                        }
                        else
                        {
                            Items.Clear();
                            ListIsEmpty = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and not rethrown, so Items keeps its earlier
                        // contents.
                        _logService.Exception<SearchDialogViewModel>(ex, false, "Search");
                    }
                    finally
                    {
                        IsBusy = false;
                        RaisePropertyChanged(nameof(IsEnabledSearch));
                        // The rerun comes after IsBusy is cleared, so it actually runs rather than
                        // being marked pending again.
                        if (_searchPending)
                        {
                            _searchPending = false;
                            Search();
                        }
                    }
                    return System.Threading.Tasks.Task.CompletedTask;
                });
            }
            catch (Exception ex)
            {
                // Catches failures raised before dispatch, such as a null SearchText, and returns
                // them as a faulted task.
                _logService.Exception<SearchDialogViewModel>(ex, false, "Search");
                return System.Threading.Tasks.Task.FromException(ex);
            }
        }

        protected virtual void OnSearchTextChanged()
        {
            Search();
        }

        protected void OnSelectedItemChanged()
        {
            // Result becomes the selected item's underlying object when it is a TResult, and
            // default otherwise.
            Result = SelectedItem.Instance is TResult result ? result : default;
        }

        protected override bool IsValid()
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// Derived from IsBusy, so Search raises its change by hand each time it sets or clears
        /// IsBusy.
        /// </summary>
        public bool IsEnabledSearch => !IsBusy;

        public string Title { get; set; }

        public string PlaceHolderText
        {
            get => _placeholderText;
            set
            {
                if (string.Equals(_placeholderText, value, StringComparison.Ordinal)) return;
                _placeholderText = value;
                RaisePropertyChanged();
            }
        }

        public bool ListIsEmpty
        {
            get => _listIsEmpty;
            set
            {
                if (_listIsEmpty == value) return;
                _listIsEmpty = value;
                RaisePropertyChanged();
            }
        }

        public string ButtonText
        {
            get => _buttonText;
            set
            {
                if (string.Equals(_buttonText, value, StringComparison.Ordinal)) return;
                _buttonText = value;
                // ButtonIsVisible depends on ButtonText, so it is notified here as well.
                RaisePropertyChanged(nameof(ButtonIsVisible));
                RaisePropertyChanged();
            }
        }
        protected Func<TResult> ButtonFunction
        {
            get => _buttonFunction;
            set
            {
                if (Equals(ButtonFunction, value)) return;
                _buttonFunction = value;
                RaisePropertyChanged();
            }
        }

        public bool ButtonIsVisible => !string.IsNullOrEmpty(ButtonText);
        public ICommand ButtonCommand { get; }
    }
}
