/*
 * Two list-pick dialogs. SelectDialogViewModel wraps each item in a SelectListItem whose text
 * comes from a mapping function. SelectTemplatedDialogViewModel keeps the items themselves for a
 * template and holds search and refresh commands the caller assigns. In both, setting SelectedItem
 * also sets Result, and an OK with nothing selected fails with a translated message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alvono.Base.Extensions;
using System.Windows.Input;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;

namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>
    /// Pick one item of a list shown by its display text; the result is the picked item
    /// </summary>
    public class SelectDialogViewModel<T> : InputDialogViewModel<T>
    {
        private readonly Func<T, string> _displayMapping;
        private SelectListItem _selectedItem;

        public SelectDialogViewModel(Func<T, string> displayMapping, ILocalizer localizer) : base(localizer)
        {
            // With no mapping given, ToString is used, and a null item gets null text.
            _displayMapping = displayMapping ?? (x => x?.ToString());
            DialogTitle = localizer.Translate("Select");
        }

        public SelectDialogViewModel(ILocalizer localizer) : this(null, localizer) { }

        /// <summary>
        /// Get-only, so bindings keep the same collection while SetItems refills it.
        /// </summary>
        public ObservableCollectionEx<SelectListItem> Items { get; } = new ObservableCollectionEx<SelectListItem>();
        public ICommand ItemSelectedCommand { get; set; }

        public SelectListItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // A value that is null, or whose Instance is not a T, sets Result to default(T).
                Result = value?.Instance is T item ? item : default;
            }
        }

        public T Selected
        {
            get => SelectedItem?.Instance is T item ? item : default;
            // Finds the item by Equals on its Instance, taking the first on duplicates. With no
            // match, SelectedItem becomes null and Result becomes the default.
            set => SelectedItem = Items.FirstOrDefault(i => Equals(i.Instance, value));
        }

        public void SetItems(IList<T> items)
        {
            // Rebuilds the list; SelectedItem is left as it was.
            Items.Clear();
            // A null list leaves Items empty.
            foreach (var item in items ?? new List<T>())
            {
                Items.Add(new SelectListItem(_displayMapping(item), item));
            }
        }

        protected override bool IsValid()
        {
            // Set or cleared on every validation, so a stale message goes away once an item is
            // picked.
            ValidationMessage = SelectedItem == null ? _localizer.Translate("SelectItem") : null;
            return SelectedItem != null;
        }
    }

    /// <summary>
    /// Pick one item of a list shown with a data template, optionally searched and refreshed
    /// </summary>
    public class SelectTemplatedDialogViewModel<T> : InputDialogViewModel<T>
    {
        private object _selectedItem;
        private string _placeholder, _searchText;
        /// <summary>
        /// The OK button is shown unless the caller turns it off.
        /// </summary>
        private bool _showOkButton = true;
        private ICommand _searchCommand, _refreshCommand;

        public SelectTemplatedDialogViewModel(object itemTemplate, ILocalizer localizer) : base(localizer)
        {
            ItemTemplate = itemTemplate;
        }

        public object ItemTemplate { get; }
        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();
        public ICommand ItemSelectedCommand { get; set; }
        public string Placeholder { get => _placeholder; set => SetProperty(ref _placeholder, value); }
        public string SearchText { get => _searchText; set => SetProperty(ref _searchText, value); }
        public bool ShowOkButton { get => _showOkButton; set => SetProperty(ref _showOkButton, value); }
        public ICommand SearchCommand { get => _searchCommand; set => SetProperty(ref _searchCommand, value); }
        public ICommand RefreshCommand { get => _refreshCommand; set => SetProperty(ref _refreshCommand, value); }

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // SelectedItem is typed object here, so anything that is not a T sets Result to
                // default(T).
                Result = value is T item ? item : default;
            }
        }

        public void SetItems(IList<T> items)
        {
            Items.Clear();
            // Items are added as they are, in order; a null list leaves the collection empty.
            foreach (var item in items ?? new List<T>())
            {
                Items.Add(item);
            }
        }

        protected override bool IsValid()
        {
            ValidationMessage = SelectedItem == null ? _localizer.Translate("SelectItem") : null;
            return SelectedItem != null;
        }
    }
}
