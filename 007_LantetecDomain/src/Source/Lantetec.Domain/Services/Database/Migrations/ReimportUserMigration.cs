/*
 * Holds two migrations: one inserts a Reimport row of type User, and the other adds indexes on the
 * Created and TicketTypeEnum columns of PosTicketRecord.
 */
using SQLite;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class ReimportUserMigration : Migration, IMainDatabaseMigration
    {
        public override string Name => "ReimportUserMigration";

        public override string Version => "1.0.9";

        public override void Run(SQLiteConnection connection)
        {
            // This needs the Reimport table, which ReimportMigration (version 1.0.8) creates; this
            // migration is 1.0.9.
            connection.Insert(new Reimport
            {
                Type = Alvono.Base.Enum.FenritixExportRecordType.User
            });
        }
    }

    public class PosTicketRecordCreateIndex : Migration, IMainDatabaseMigration
    {
        public override string Name => "PosTicketRecordCreateIndex";

        public override string Version => "1.1.0";

        public override void Run(SQLiteConnection connection)
        {
            // IF NOT EXISTS lets a repeat run keep the existing indexes instead of failing.
            connection.Execute("CREATE INDEX IF NOT EXISTS posticket_created_index ON PosTicketRecord (Created);");
            connection.Execute("CREATE INDEX IF NOT EXISTS posticket_ticket_type_index ON PosTicketRecord (TicketTypeEnum);");
        }
    }
}
