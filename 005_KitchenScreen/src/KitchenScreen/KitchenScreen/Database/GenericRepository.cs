/*
 * Wraps one Entity Framework Core entity set behind query, add, update and delete calls on a
 * caller-supplied context. Every write saves at once through that context, so each call is its own
 * SaveChanges unit and also commits any other pending changes on it. Queries hand back the live
 * set, so callers can add more LINQ before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using KitchenScreen.Extensions;

namespace KitchenScreen.Database
{
    public class GenericRepository<T> where T: class
    {
        

        public GenericRepository(KitchenScreenDbContext context)
        {
            Context = context;
            Set = Context.Set<T>();
        }

        public KitchenScreenDbContext Context { get; }
        
        public DbSet<T> Set { get; }
        /// <summary>
        /// The predicate is a Func rather than an expression, so Where binds to the in-memory LINQ
        /// overload: every row is read and filtered on the client, and the task is already complete
        /// when returned.
        /// </summary>
        public Task<IQueryable<T>> GetAllAsync(Func<T, bool> predicate)
        {
            return Task.FromResult(Set.Where(predicate).AsQueryable().AsNoTracking());
        }

        public Task<IQueryable<T>> GetAllAsync()
        {
            return Task.FromResult(Set.AsQueryable());
        }

        public IQueryable<T> GetAll()
        {
            return Set.AsQueryable();
        }

        public Task<T> GetFirstAsync()
        {
            return Set.FirstOrDefaultAsync();
        }

        public Task<T> GetOneAsync(Expression<Func<T, bool>> predicate)
        {
            return Set.FirstOrDefaultAsync(predicate);
        }
        public T GetOne(Expression<Func<T, bool>> predicate)
        {
            return Set.FirstOrDefault(predicate);
        }

        public async Task<T> AddAsync(T item)
        {
            var createdItem = await Set.AddAsync(item);
            await SaveAsync();
            return createdItem.Entity;
        }
        
        public T  Add(T item)
        {
            var createdItem = Set.Add(item);
            Save();
            return createdItem.Entity;
        }

        public T Update(T item)
        {

            // If this instance is already tracked in Local, SaveChanges picks up its changes and
            // Update is skipped; otherwise Set.Update attaches it as modified. Example:
            // SyncService.AddOrUpdate loads the row with GetOne on the same context, so only Save
            // runs.
            if (!Context.Set<T>().Local.Any(x => x.Equals(item)))
            {
                item = Set.Update(item).Entity;
            }
            Save();
            return item;
        }
        
        public async Task<T> UpdateAsync(T item)
        {
            if (!Context.Set<T>().Local.Any(x => x.Equals(item)))
            {
               item = Set.Update(item).Entity;
            }
            await SaveAsync();
            return item;
        }

        public ValueTask<T> GetByIdAsync(object id)
        {
            return Set.FindAsync(id);
        }
        
        /// <summary>
        /// FindAsync checks tracked entities first and queries the database only when none has this
        /// key.
        /// </summary>
        public async Task DeleteAsync(object id)
        {
            var entityToDelete = await GetByIdAsync(id);
            Set.Remove(entityToDelete);
            await SaveAsync();
        }

        public void Delete(T toRemove)
        {
            Set.Remove(toRemove);
            Save();
        }

        public Task SaveAsync()
        {
            return Context.SaveChangesAsync();
        }

        public void Save()
        {
            Context.SaveChanges();
        }
    }
}
