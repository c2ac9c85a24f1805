/*
 * Adds predicate-based bulk removal to ObservableCollection and returns how many items were
 * removed.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.Base.Extensions
{
    public static class ObservableCollectionExt
    {
        public static int RemoveAll<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            // Matches are copied to a list first, because removing items while still enumerating
            // the collection would throw.
            var itemsToRemove = coll.Where(condition).ToList();

            foreach (var itemToRemove in itemsToRemove)
            {
                coll.Remove(itemToRemove);
            }

            return itemsToRemove.Count;
        }
    }
}
