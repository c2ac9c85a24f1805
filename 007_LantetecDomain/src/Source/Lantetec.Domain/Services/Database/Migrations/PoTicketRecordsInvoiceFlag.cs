/*
 * Adds the same nullable PaidByInvoice boolean, default 0, to PosTicketRecord as InvoiceFlag does,
 * but is marked IPosRecordDatabaseMigration instead of IMainDatabaseMigration and has its own
 * version, 1.0.1.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class PoTicketRecordsInvoiceFlag : Migration, PosTicketDatabaseMigrations.IPosRecordDatabaseMigration
    {
        public override string Name => "PoTicketRecordsInvoiceFlag";

        public override string Version => "1.0.1";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            AlterIfNotExist<PosTicketRecord>(connection, "PaidByInvoice", "BOOLEAN NULL DEFAULT 0");
        }
    }
}
