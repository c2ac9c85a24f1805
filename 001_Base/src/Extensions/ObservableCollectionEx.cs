/*
 * Gives an ObservableCollection batch operations that raise one notification instead of one per
 * item. Items are written straight into the inner Items list, which raises nothing, and Notify
 * then raises the Count, indexer and collection events once. ReplaceRange (clear plus Reset-mode
 * AddRange) is the base of Replace, Filter and both sort methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Alvono.Base.Extensions
{
    /// <summary>
    /// ObservableCollection that adds, removes and replaces ranges with one notification, and sorts or filters itself.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>, IObservableCollectionEx<T>
    {
        public ObservableCollectionEx() { }

        public ObservableCollectionEx(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Example: with 3 items, adding 2 reports an Add at index 3 (Count 5 minus 2). Any other
        /// mode reports a Reset, which ReplaceRange needs because the list was cleared first. A
        /// notification is raised even when nothing was added.
        /// </summary>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            var items = collection.ToList();
            foreach (var item in items)
                Items.Add(item);
            Notify(notificationMode == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items, Count - items.Count)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Remove takes out only the first equal item and ignores items that are absent; the
        /// notification is a single Reset whatever mode is passed.
        /// </summary>
        public void RemoveRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Reset)
        {
            foreach (var item in collection.ToList())
                Items.Remove(item);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Replace(T item) => ReplaceRange(new[] { item });

        public void ReplaceRange(IEnumerable<T> collection)
        {
            // Materialised before Clear, so a sequence built on this collection's own contents
            // still has its items once the collection is emptied.
            var items = collection.ToList();
            Items.Clear();
            AddRange(items, NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// An item matches when its ToString contains the text, ignoring case; null items and null
        /// ToString results never match, and blank text keeps every source item.
        /// </summary>
        public void Filter(IList<T> srcItems, string filterText)
        {
            ReplaceRange(string.IsNullOrWhiteSpace(filterText)
                ? srcItems
                : srcItems.Where(i => i?.ToString()?.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// The sort is stable, so when no property has this name every key is null and the order
        /// stays as it was.
        /// </summary>
        public void OrderBy(string columnName) => ReplaceRange(this.OrderBy(i => Key(i, columnName)).ToList());

        public void OrderByDesc(string columnName) => ReplaceRange(this.OrderByDescending(i => Key(i, columnName)).ToList());

        /// <summary>
        /// Looks up a public property by name through reflection; null items sort under a null key.
        /// </summary>
        private static object Key(T item, string columnName) => item == null ? null : typeof(T).GetProperty(columnName)?.GetValue(item);

        /// <summary>
        /// Raises the same Count and indexer property changes that the base class raises for
        /// single-item changes, before the collection event.
        /// </summary>
        private void Notify(NotifyCollectionChangedEventArgs args)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(args);
        }
    }
}
