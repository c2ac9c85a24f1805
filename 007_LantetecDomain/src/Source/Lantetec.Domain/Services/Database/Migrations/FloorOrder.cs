/*
 * Migration 1.1.6 adds an integer Order column with default 0 to the Floor table through
 * AlterIfNotExist.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class FloorOrder : Migration, IMainDatabaseMigration
    {
        public override string Name => "FloorOrder";

        public override string Version => "1.1.6";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // The brackets quote Order because it is a reserved SQL word.
            AlterIfNotExist<Floor>(connection, "[Order]", "INTEGER NOT NULL DEFAULT 0");
        }
    }
}
