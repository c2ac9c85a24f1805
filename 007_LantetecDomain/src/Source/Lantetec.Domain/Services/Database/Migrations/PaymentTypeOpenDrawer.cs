/*
 * Migration 1.1.7 adds OpenDrawer and OpenDrawerRefund flags to DbPaymentType, both false by
 * default, then turns both flags on for payment types in the Cash category.
 */
using System.Linq;
using SQLite;
using Lantetec.Domain.Data;
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Enums;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class PaymentTypeOpenDrawer : Migration, IMainDatabaseMigration
    {
        public override string Name => "PaymentTypeOpenDrawer";

        public override string Version => "1.1.7";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // Both columns must exist before the query below, which reads and then updates them on
            // each row.
            AlterIfNotExist<DbPaymentType>(connection, "OpenDrawer", "BOOLEAN NOT NULL DEFAULT FALSE");
            AlterIfNotExist<DbPaymentType>(connection, "OpenDrawerRefund", "BOOLEAN NOT NULL DEFAULT FALSE");

            // Only Cash category rows are selected; rows of other categories keep false from the
            // column default.
            var paymentTypes = connection.Table<DbPaymentType>().Where(x => x.Category == PaymentTypeCategory.Cash).ToList();
            if (paymentTypes.Any())
            {
                foreach (var item in paymentTypes)
                {
                    item.OpenDrawerRefund = true;
                    item.OpenDrawer = true;

                    connection.Update(item);
                }
            }
        }
    }
}
