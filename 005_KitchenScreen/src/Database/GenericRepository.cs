/*
 * Wraps one entity set of a KitchenScreenDbContext so callers can read every row of type T as a
 * list. The set is taken once, in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace KitchenScreen.Database
{
    public class GenericRepository<T> where T : class
    {
        internal DbSet<T> dbSet;

        public GenericRepository(KitchenScreenDbContext dbContext)
        {
            dbSet = dbContext.Set<T>();
        }

        public virtual async Task<List<T>> GetAllAsync()
        {
            return await dbSet
                .ToListAsync();
        }
    }
}
