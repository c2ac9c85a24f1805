/*
 * Caches a SQLite table in memory as a concurrent dictionary. Each entry is keyed by a primary key
 * that the caller's pkMapping function extracts from the record. The constructor stores the
 * mapping before calling LoadCache, which needs it to key every row. Writes go through the base
 * SqliteRepository, and the dictionary is patched key by key. Get, Find, Any and GetAll are
 * answered from the dictionary without touching the database.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace GallaVel.Data.Sqlite
{
    public class CachedSqliteRepository<T, TKey> : SqliteRepository<T> where T : class, new()
    {
        /// <summary>
        /// Called on every record to derive its cache key, so it must be set before LoadCache first
        /// runs.
        /// </summary>
        protected readonly Func<T, TKey> _pkMapping;
        protected ConcurrentDictionary<TKey, T> _cache = new ConcurrentDictionary<TKey, T>();

        public CachedSqliteRepository(IDatabaseService databaseService, Func<T, TKey> pkMapping) : base(databaseService)
        {
            _pkMapping = pkMapping;
            LoadCache();
        }

        public void LoadCache()
        {
            _cache.Clear();
            
            var sw = Stopwatch.StartNew();
            var items = Query();
            sw.Stop();
            
            sw = Stopwatch.StartNew();            
            foreach (var item in items)
            {
                var pk = _pkMapping(item);
                // TryAdd keeps the first row seen for a key, and a later row that maps to the same
                // key is dropped.
                _cache.TryAdd(pk, item);
            }
            sw.Stop();
        }

        public T Get(TKey pk)
        {
            // Returns null for an unknown key without querying the database.
            if (!_cache.ContainsKey(pk))
                return null;

            var item = _cache[pk];
            return item;
        }

        public override T Add(T record)
        {
            // TryAdd leaves an existing entry alone, so a key that is already cached keeps its old
            // object. The record is cached before the insert, whatever the insert's outcome.
            _cache.TryAdd(_pkMapping(record), record);
            return base.Add(record);
        }

        public override T Update(T record)
        {
            // Removing and then re-adding swaps the cached object for this key to the passed
            // instance. This happens before the database update runs and does not depend on its
            // result.
            _cache.TryRemove(_pkMapping(record), out var oldRecord);
            _cache.TryAdd(_pkMapping(record), record);

            return base.Update(record);
        }

        public override void Delete(T record)
        {
            _cache.TryRemove(_pkMapping(record), out var removedRecord);
            base.Delete(record);
        }

        public override int AddList(IReadOnlyList<T> list)
        {
            var result = base.AddList(list);
            foreach (var item in list)
            {
                _cache.TryAdd(_pkMapping(item), item);
            }
            return result;
        }

        public override int UpdateList(IReadOnlyList<T> list)
        {
            var result = base.UpdateList(list);

            foreach(var item in list)
            {
                var pk = _pkMapping(item);
                if(this._cache.ContainsKey(pk))
                {
                    this._cache.TryRemove(pk, out var removedRecord);
                }
                // After the database update has run, each item in the list replaces any cached
                // object under its key.
                _cache.TryAdd(pk, item);
            }

            return result;
        }

        public override int DeleteList(IReadOnlyList<T> list)
        {
            var result = base.DeleteList(list);
            foreach (var item in list)
            {
                var pk = _pkMapping(item);
                if (_cache.ContainsKey(pk))
                {                    
                    _cache.TryRemove(pk, out var removedRecord);
                }                
            }
            return result;
        }

        public override bool Any()
        {
            return _cache.Any();
        }

        public override T Find(params object[] keys)
        {
            // Only the first key is used, and it must already be boxed as TKey. For example, with
            // TKey int, Find(5L) returns null because a boxed long does not match int.
            var keyParameter = keys.FirstOrDefault();
            TKey pk;
            if (keyParameter != null && keyParameter is TKey key)
            {
                pk = key;
            }
            else {
                return null;
            }

            if (!_cache.ContainsKey(pk))
            {
                return null;
            }
            return _cache[pk];
        }

        public override IReadOnlyList<T> GetAll()
        {
            // Values gives a snapshot of the dictionary, so the order follows the dictionary, not
            // the table.
            return _cache.Values.ToList();
        }

        public override IReadOnlyList<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            return _cache.Values.Where(predicate.Compile()).ToList();
        }

        public override bool Any(Expression<Func<T, bool>> predicate)
        {
            return _cache.Values.Any(predicate.Compile());
        }

        public override int DeleteAll()
        {
            var result = base.DeleteAll();
            _cache.Clear();
            return result;
        }
    }
}
