/*
 * Migration 1.1.3 runs the base Run step, then adds a CanReverse boolean column to the
 * DbPaymentType table through AlterIfNotExist.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class PaymentTypeCanReverse : Migration, IMainDatabaseMigration
    {
        public override string Name => "PaymentTypeCanReverse";

        public override string Version => "1.1.3";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // NOT NULL DEFAULT FALSE gives every existing payment type the value false.
            AlterIfNotExist<DbPaymentType>(connection, "CanReverse", "BOOLEAN NOT NULL DEFAULT FALSE");
        }
    }
}
