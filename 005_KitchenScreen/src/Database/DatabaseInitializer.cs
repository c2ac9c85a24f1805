/*
 * Builds a SQLite connection string for the file "dataxX.db" under the platform's local folder and
 * registers KitchenScreenDbContext against it in two places: a service collection, when one is
 * set, and the dependency resolver.
 */
using System.IO;
using KitchenScreen.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging.Console;

namespace KitchenScreen.Database
{
    public class DatabaseInitializer
    {
        public static void InitializeDatabase(IDependencyResolver dependencyResolver, IPlatformConfiguration platformConfiguration)
        {
            var connectionString = $"Filename={Path.Combine(platformConfiguration.Local, "dataxX.db")}";

            DbContextOptionsBuilder<KitchenScreenDbContext> options = new DbContextOptionsBuilder<KitchenScreenDbContext>().UseSqlite(connectionString).AddInterceptors(new FastDbCommandInterceptor());
            // When no collection exists, only the resolver registration below happens. Each path
            // gets its own FastDbCommandInterceptor instance.
            if (StaticVariables.ServiceCollection != null)
            {
                StaticVariables.ServiceCollection.AddDbContext<KitchenScreenDbContext>(builder => builder.UseSqlite(connectionString).AddInterceptors(new FastDbCommandInterceptor()));
            }

            // UseSqlite adds an options extension, so the count is above zero here.
            if(options.Options.Extensions.Count > 0)
                dependencyResolver.RegisterDbSc(options.Options);
        }
    }
}
