/*
 * Migration 1.1.2 adds a nullable IsKitchenScreen column to Device, then loads every device, sets
 * the flag to false and writes all rows back in one transaction.
 */
using System.Linq;
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class IsKitchenScreenFieldOnDevice : Migration, IMainDatabaseMigration
    {
        public override string Name => "IsKitchenScreenFieldOnDevice";

        public override string Version => "1.1.2";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            // The definition has no default, which is why the update below sets false on every
            // stored device.
            AlterIfNotExist<Device>(connection, "IsKitchenScreen", "BOOLEAN NULL");

            var devices = connection.Table<Device>().ToList();
            devices.ForEach(x =>
            {
                x.IsKitchenScreen = false;
            });

            connection.UpdateAll(devices, true);
        }
    }
}
