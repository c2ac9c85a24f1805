/*
 * Migration 1.0.6 creates the DbPaymentType and PaymentTypeOption tables from their mapped types;
 * unlike the column migrations, it does not call base.Run.
 */
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class PaymentTypeMigration : Migration, IMainDatabaseMigration
    {
        public override string Name => "PaymentTypesMigration";

        public override string Version => "1.0.6";

        public override void Run(SQLiteConnection connection)
        {
            connection.CreateTable<DbPaymentType>();
            connection.CreateTable<PaymentTypeOption>();
        }
    }
}
