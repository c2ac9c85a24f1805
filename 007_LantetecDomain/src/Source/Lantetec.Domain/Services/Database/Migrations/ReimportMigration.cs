/*
 * Migration 1.0.8 creates the Reimport table and stores one Reimport row of type ClosingDayRecord;
 * it does not call base.Run.
 */
using SQLite;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class ReimportMigration : Migration, IMainDatabaseMigration
    {
        public override string Name => "ReimportMigration";

        public override string Version => "1.0.8";

        public override void Run(SQLiteConnection connection)
        {
            connection.CreateTable<Reimport>();

            // Only Type is set; the row's other fields keep their defaults.
            connection.Insert(new Reimport
            {
                Type = Alvono.Base.Enum.FenritixExportRecordType.ClosingDayRecord
            });
        }
    }
}
