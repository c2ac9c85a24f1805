/*
 * Entity Framework Core context for the kitchen screen. It registers KitchenOrderDb with Id as its
 * key, and takes its provider and interceptors from the options passed in.
 */
using System.Buffers;
using KitchenScreen.Models;
using Microsoft.EntityFrameworkCore;
using Lantetec.Domain;

namespace KitchenScreen.Database
{
    public class KitchenScreenDbContext : DbContext
    {
        public KitchenScreenDbContext(DbContextOptions<KitchenScreenDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder mb)
        {
            var kitchenOrder = mb.Entity<KitchenOrderDb>();
            kitchenOrder.HasKey(x => x.Id);
        }
    }
}
