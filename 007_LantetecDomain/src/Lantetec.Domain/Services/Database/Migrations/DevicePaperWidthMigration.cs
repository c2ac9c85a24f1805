/*
 * Version 1.0.2 main-database migration that adds a nullable INTEGER PrinterPaperWidth column to
 * the Device table. The ALTER is skipped when the column is already present.
 */
using System;
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class DevicePaperWidthMigration : Migration, IMainDatabaseMigration
    {
        public override string Name { get; set; } = "DevicePaperWidthMigration";

        public override string Version { get; set; } = "1.0.2";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            AlterIfNotExist<Device>(connection, "PrinterPaperWidth", "INTEGER NULL");
        }
    }
}
