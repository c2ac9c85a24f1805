/*
 * Keeps a full in-memory copy of a SQLite table and serves reads from it, while writes still go
 * through the base SqliteRepository. The constructor fills the list from Query(). Single and batch
 * adds and deletes then patch the list to match the database. Updates that change any rows reload
 * the whole list instead. Any and GetAll run their predicates against the list, but Find still
 * reads the database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace GallaVel.Data.Sqlite
{
    public class CachedSqliteRepository<T> : SqliteRepository<T>, ICachedRepository where T : class, new()
    {
        /// <summary>
        /// LoadCache replaces this list with a new one. GetAll hands out copies, so callers never
        /// hold this list itself.
        /// </summary>
        protected List<T> _cache = new List<T>();

        public CachedSqliteRepository(IDatabaseService databaseService) : base(databaseService)
        {
            LoadCache();
        }

        public void LoadCache()
        {
            _cache = new List<T>();

            var sw = Stopwatch.StartNew();
            // With no predicate, Query returns every row of the table.
            var items = Query();
            sw.Stop();
            
            sw = Stopwatch.StartNew();
            foreach (var item in items)
            {
                _cache.Add(item);
            }
            sw.Stop();
        }

        public override T Add(T record)
        {
            // The record is cached before the insert runs, so it is in the list whatever base.Add
            // returns.
            _cache.Add(record);
            return base.Add(record);
        }

        public override T Update(T record)
        {
            var updatedRecord = base.Update(record);
            if (updatedRecord != null)
            {
                // Any successful update reloads the whole table into the cache, so changing one
                // row costs a full read.
                LoadCache();
            }

            return updatedRecord;
        }

        public override void Delete(T record)
        {
            // Remove uses T's equality. For a class that does not override Equals, that means the
            // same instance, so a separate copy with equal values stays cached.
            _cache.Remove(record);
            base.Delete(record);
        }

        public override int AddList(IReadOnlyList<T> list)
        {
            var result = base.AddList(list);
            foreach (var item in list)
            {
                _cache.Add(item);
            }
            return result;
        }

        public override int UpdateList(IReadOnlyList<T> list)
        {
            var result = base.UpdateList(list);

            if (result > 0)
            {
                LoadCache();
            }

            return result;
        }

        public override int DeleteList(IReadOnlyList<T> list)
        {
            var result = base.DeleteList(list);
            foreach (var item in list)
            {
                if (_cache.Contains(item))
                {
                    _cache.Remove(item);
                }
            }
            return result;
        }

        public override bool Any()
        {
            return _cache.Any();
        }

        public override bool Any(Expression<Func<T, bool>> predicate)
        {
            // The expression is compiled to a delegate and run over the in-memory list rather than
            // translated to SQL.
            return _cache.Any(predicate.Compile());
        }

        public override T Find(params object[] keys)
        {
            // Bypasses the cache and reads the row from the database.
            return base.Find(keys);
        }

        public override IReadOnlyList<T> GetAll()
        {
            return _cache.ToList();
        }

        public override IReadOnlyList<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            return _cache.Where(predicate.Compile()).ToList();
        }

        public override int DeleteAll()
        {
            var result = base.DeleteAll();
            _cache.Clear();
            return result;
        }
    }
}
