/*
 * Rebuilds the FailedImportRecord table from its current mapping: it copies all rows into memory,
 * drops and recreates the table, then reinserts the copies in one transaction.
 */
using System.Linq;
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class FailedImportRecordAutoIncrement : Migration, IMainDatabaseMigration
    {
        public override string Name => "FailedImportRecordAutoIncrement";

        public override string Version => "1.1.1";

        public override void Run(SQLiteConnection connection)
        {
            // ToList must run before DropTable, because the rows are gone once the table is
            // dropped.
            var records = connection.Table<FailedImportRecord>().ToList();
            connection.DropTable<FailedImportRecord>();
            connection.CreateTable<FailedImportRecord>();
            if (records.Any())
            {
                connection.InsertAll(records, true);
            }
        }
    }
}
