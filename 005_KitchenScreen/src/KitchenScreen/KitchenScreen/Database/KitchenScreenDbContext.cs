/*
 * Configures the local SQLite store for kitchen orders: the database file sits in the local
 * application data folder and is created empty if absent before the provider is pointed at it.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using KitchenScreen.Models;
using Microsoft.EntityFrameworkCore;

namespace KitchenScreen.Database
{
    public class KitchenScreenDbContext : DbContext
    {
        public DbSet<KitchenOrderDb> KitchenOrders { get; set; }
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Runs for each new context instance, and SyncService creates one per operation.
            var databasePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "KitchenScreen.db");

            if (!File.Exists(databasePath))
            {
                using FileStream fs = File.Create(databasePath);
            }

            optionsBuilder.UseSqlite("Filename=" + databasePath);
            base.OnConfiguring(optionsBuilder);
        }
    }
}
