/*
 * Wraps a sqlite-net connection, taken from an IDatabaseService, to give generic table CRUD for a
 * record type T. Every database call runs under a lock shared by all repositories of the same T.
 * Subclasses can override the virtual AddRelatedData and RemoveRelatedData hooks. The write
 * methods call these after inserts, before deletes, and as a remove-then-add pair after updates.
 * Both hooks do nothing here.
 */
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lantetec.Domain.Interfaces;

namespace GallaVel.Data.Sqlite
{
    public class SqliteRepository<T> : IRepository<T> where T : class, new()
    {
        /// <summary>
        /// Because the field is static in a generic class, there is one lock per closed type T,
        /// shared by every repository instance for that type. Repositories for different T use
        /// different locks.
        /// </summary>
        protected static object _dbLock = new object();
        protected IDatabaseService _databaseService;

        /// <summary>
        /// Read through the service on every access, so each call uses whatever connection the
        /// service returns at that moment.
        /// </summary>
        protected SQLite.SQLiteConnection _connection => _databaseService.Connection;

        public SqliteRepository(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        /// <summary>
        /// This method queries data from the local db. Without a predicate it returns the whole table.
        /// Example of usages:
        /// return this.Query(t => t.CompanyId == item.CompanyId &amp;&amp; t.LocationId == item.LocationId);        
        /// </summary>
        protected virtual IEnumerable<T> Query(Expression<Func<T, bool>> predicate = null)
        {
            lock (_dbLock)
            {
                if (predicate == null)
                {
                    // Table<T> is a deferred sqlite-net query, so rows are read when the caller
                    // enumerates the result, as GetAll does with ToList inside its own lock.
                    return _connection.Table<T>();
                }
                else
                {
                    return _connection.Table<T>().Where(predicate);
                }
            }
        }

        public virtual T Add(T record)
        {
            lock (_dbLock)
            {
                // Insert returns the number of rows inserted, and any value other than 1 makes Add
                // return null.
                int inserted = _connection.Insert(record);
                if (inserted == 1)
                {
                    // Re-reads the row by the connection's last inserted rowid, so values the
                    // database filled in are returned. If Find returns nothing, the passed record
                    // is returned instead.
                    var key = SQLite.SQLite3.LastInsertRowid(_connection.Handle);
                    var result = _connection.Find<T>(key);

                    if (result == null)
                    {
                        result = record;
                    }

                    // The hook receives the passed record, not the re-read result.
                    AddRelatedData(record.ToL());
                    return result;
                }

                return null;
            }
        }

        public virtual T Update(T record)
        {
            var updatedRecords = 0;
            lock (_dbLock)
            {
                // The lock is released between the update and the related-data refresh.
                updatedRecords = _connection.Update(record);
            }

            if (updatedRecords > 0)
            {
                lock (_dbLock)
                {
                    // Related data is removed and then re-added from the updated record. When no
                    // rows are updated, this step is skipped and null is returned.
                    RemoveRelatedData(record.ToL());
                    AddRelatedData(record.ToL());
                    return record;
                }
            }
            return null;
        }

        public virtual void Delete(T record)
        {
            lock (_dbLock)
            {
                // Related data is removed first, so the subclass hook runs while the main row
                // still exists.
                RemoveRelatedData(record.ToL());
                _connection.Delete(record);
            }
        }

        public virtual IReadOnlyList<T> GetAll()
        {
            lock (_dbLock)
            {
                return Query().ToList();
            }
        }

        public virtual IReadOnlyList<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            lock (_dbLock)
            {
                return Query(predicate).ToList();
            }
        }

        public virtual bool Any()
        {
            lock (_dbLock)
            {
                return _connection.Table<T>().Any();
            }
        }

        public virtual bool Any(Expression<Func<T, bool>> predicate)
        {
            lock (_dbLock)
            {
                return _connection.Table<T>().Where(predicate).Any();
            }
        }
        
        public virtual T Find(params object[] keys)
        {
            lock (_dbLock)
            {
                // Only the first key is passed on, and an empty array throws
                // IndexOutOfRangeException.
                return _connection.Find<T>(keys[0]);
            }
        }

        public virtual int AddList(IReadOnlyList<T> list)
        {
            lock (_dbLock)
            {
                var inserted = _connection.InsertAll(list);
                // The hook runs for the whole list, and the result is InsertAll's row count.
                AddRelatedData(list);
                return inserted;
            }
        }
        
        public virtual int UpdateList(IReadOnlyList<T> list)
        {
            lock (_dbLock)
            {
                var inserted = _connection.UpdateAll(list);
                RemoveRelatedData(list);
                AddRelatedData(list);
                return inserted;
            }
        }

        public virtual int DeleteList(IReadOnlyList<T> list)
        {
            lock (_dbLock)
            {
                try
                {
                    // One transaction covers the hook and every delete, so a failure in any of
                    // them rolls everything back and the exception is rethrown.
                    _connection.BeginTransaction();

                    RemoveRelatedData(list);
                    foreach (var item in list)
                    {
                        _connection.Delete(item);
                    }

                    _connection.Commit();
                    // Returns the list size, not the number of rows actually deleted.
                    return list.Count;
                }
                catch
                {
                    _connection.Rollback();
                    throw;
                }
                
            }

        }

        public virtual int DeleteAll()
        {
            lock (_dbLock)
            {
                // Deletes every row of T's table without calling RemoveRelatedData.
                return _connection.DeleteAll<T>();
            }
        }

        /// <summary>
        /// Overwrite this to specify what happens when a list of items is deleted
        /// </summary>
        protected virtual void RemoveRelatedData(IReadOnlyList<T> records)
        {
            //do nothing            
        }

        /// <summary>
        /// Overwrite this to specify what happens when a list of items is added
        /// </summary>
        protected virtual void AddRelatedData(IReadOnlyList<T> records)
        {
            //do nothing            
        }
    }
}
