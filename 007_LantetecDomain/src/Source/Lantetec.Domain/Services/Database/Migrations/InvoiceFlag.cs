/*
 * Main-database migration 1.1.5 adds a nullable PaidByInvoice boolean with default 0 to
 * PosTicketRecord.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class InvoiceFlag : Migration, IMainDatabaseMigration
    {
        public override string Name => "InvoiceFlag";

        public override string Version => "1.1.5";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // PoTicketRecordsInvoiceFlag adds this same column under the POS record migration
            // interface.
            AlterIfNotExist<PosTicketRecord>(connection, "PaidByInvoice", "BOOLEAN NULL DEFAULT 0");
        }
    }
}
