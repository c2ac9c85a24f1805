/*
 * Memoizes results per key: the delegate runs only on a key's first request, and later requests
 * return the stored value.
 */
using System;
using System.Collections.Generic;

namespace DiscountEngine.Core.Utils
{
    public class Cache<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The handler runs on every call, hits included; only the unhandled value from action is
        /// stored.
        /// </summary>
        public TValue RunCached(TKey key, Func<TValue, TValue> resultHandler, Func<TValue> action) {
            return resultHandler(RunCached(key, action));
        }
        public TValue RunCached(TKey key, Func<TValue> action) {
            if (_dictionary.ContainsKey(key)) {
                return _dictionary[key];
            }
            var result = action();
            _dictionary.Add(key, result);
            return result;
        }

        /// <summary>
        /// Each returned function keeps its own private dictionary, and action ignores the key.
        /// </summary>
        public static Func<TKey, TValue> BuildMeACache(Func<TValue> action) {
            var dict = new Dictionary<TKey, TValue>();
            return (TKey key) => {
                if (dict.ContainsKey(key)) {
                    return dict[key];
                }
                var result = action();
                dict.Add(key, result);
                return result;
            };
        }
    }
}
