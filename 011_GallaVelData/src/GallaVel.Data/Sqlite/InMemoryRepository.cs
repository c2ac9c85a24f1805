/*
 * Implements IRepository over a plain list with no database behind it, seeded from the
 * constructor's data; a null seed gives an empty list. Add, AddList, Delete, DeleteList and
 * DeleteAll change the list. Find, Update and UpdateList leave it untouched and only return or
 * count their input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alvono.Forms.Interfaces;

namespace GallaVel.Data.Sqlite
{
    public class InMemoryRepository<T> : IRepository<T> where T : class, new()
    {
        protected List<T> _list;

        public InMemoryRepository(IEnumerable<T> initialData)
        {
            _list = initialData?.ToList() ?? new List<T>();
        }

        public T Add(T record)
        {
            _list.Add(record);
            return record;
        }

        public int AddList(IReadOnlyList<T> list)
        {
            _list.AddRange(list);
            return list.Count;
        }

        public bool Any()
        {
            return _list.Any();
        }

        public bool Any(Expression<Func<T, bool>> predicate)
        {
            return _list.Any(predicate.Compile());
        }

        public void Delete(T record)
        {
            _list.Remove(record);
        }

        public int DeleteAll()
        {
            var count = _list.Count;
            // Assigns a new list instead of clearing the old one, and returns the count from
            // before the deletion.
            _list = new List<T>();
            return count;
        }

        public int DeleteList(IReadOnlyList<T> list)
        {
            _list.RemoveAll(t => list.Contains(t));
            // Returns the size of the input, not the number of items removed. For example,
            // deleting three items of which only one is present returns 3 while the list shrinks
            // by one.
            return list.Count;
        }

        public T Find(params object[] keys)
        {
            // Keys are ignored, so this always returns null.
            return default(T);
        }

        public IReadOnlyList<T> GetAll()
        {
            return _list.ToList();
        }

        public IReadOnlyList<T> GetAll(Expression<Func<T, bool>> predicate)
        {
            return _list.Where(predicate.Compile()).ToList();
        }

        public T Update(T record)
        {
            return record;
        }

        public int UpdateList(IReadOnlyList<T> list)
        {
            return list.Count;
        }
    }
}
