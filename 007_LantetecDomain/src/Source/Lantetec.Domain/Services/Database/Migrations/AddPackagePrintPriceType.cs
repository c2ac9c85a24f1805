/*
 * Migration 1.1.4 runs the base Run step, then adds an integer PackagePrintPriceType column to the
 * table of the ItemTicketInfo type through AlterIfNotExist.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class AddPackagePrintPriceType : Migration, IMainDatabaseMigration
    {
        public override string Name => "AddPackagePrintPriceType";

        public override string Version => "1.1.4";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // The NOT NULL DEFAULT 0 definition gives rows already stored the value 0.
            AlterIfNotExist<Lantetec.Domain.Data.Partial.ItemTicketInfo>(connection, "PackagePrintPriceType", "INTEGER NOT NULL DEFAULT 0");
        }
    }
}
