using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the items whose key equals <paramref name="value"/> when there are any; otherwise the items
        /// that have no key at all (the general ones, e.g. prices valid for every location).
        /// </summary>
        public static IEnumerable<T> WhereIfAny<T, TKey>(this IEnumerable<T> source, Func<T, TKey?> key, TKey? value) where TKey : struct
        {
            var list = source.ToList();
            var matching = list.Where(i => Nullable.Equals(key(i), value)).ToList();
            return matching.Any() ? matching : list.Where(i => !key(i).HasValue).ToList();
        }

        /// <summary>The items of the source <paramref name="count"/> times over (one form per unit sold).</summary>
        public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int count)
        {
            return Enumerable.Range(0, Math.Max(count, 0)).SelectMany(_ => source);
        }

        /// <summary>The largest key of the items, or the key type's default when there are none.</summary>
        public static TKey MaxOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var list = source.ToList();
            return list.Any() ? list.Max(key) : default;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.ToList())
                action(item);
        }
    }
}
