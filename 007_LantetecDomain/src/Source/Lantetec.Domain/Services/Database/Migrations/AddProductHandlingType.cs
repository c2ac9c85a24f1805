/*
 * Migration 1.1.8 runs the base Run step, then adds an integer ProductHandlingType column to the
 * ItemTicketInfo table through AlterIfNotExist.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    class AddProductHandlingType : Migration, IMainDatabaseMigration
    {
        public override string Name => "AddProductHandlingType";

        public override string Version => "1.1.8";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // The NOT NULL DEFAULT 0 definition gives existing rows the value 0.
            AlterIfNotExist<Lantetec.Domain.Data.Partial.ItemTicketInfo>(connection, "ProductHandlingType", "INTEGER NOT NULL DEFAULT 0");
        }
    }
}
