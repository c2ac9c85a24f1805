/*
 * Version 1.0.4 main-database migration that turns detailed logging off by storing 0 under the
 * IsDetailedLogEnabled key of the key-value table.
 */
using System;
using SQLite;
using Lantetec.Domain.Data.Sqlite;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class DisableDetailedLoggingMigration : Migration, IMainDatabaseMigration
    {
        public override string Name { get; set; } = "DisableDetailedLogging";

        public override string Version { get; set; } = "1.0.4";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // Find looks the row up by primary key. When it is absent a new row is inserted
            // instead, so after Run the key exists with IntValue 0 either way.
            var kvp = connection.Find<KeyValueItem>("IsDetailedLogEnabled");
            if(kvp != null)
            {
                kvp.IntValue = 0;
                connection.Update(kvp);
            }
            else
            {
                var item = new KeyValueItem
                {
                    IntValue = 0,
                    Key = "IsDetailedLogEnabled"
                };
                connection.Insert(item);
            }
        }
    }
}
