/*
 * Version 1.0.3 main-database migration that drops the DeviceMenuConfigurationItem table. IF
 * EXISTS lets it also run where the table is already gone.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class ConfigurableMenuMigration : Migration, IMainDatabaseMigration
    {
        public override string Name { get; set; } = "ConfigurableMenu";
        public override string Version { get; set; } = "1.0.3";
        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            connection.Execute($"DROP TABLE IF EXISTS DeviceMenuConfigurationItem");
        }
    }
}
