/*
 * Main application database, kept in a single file named database.sqlite.db under the given
 * folder. The Connection is opened lazily on first read and cached until DeInitializeSqlite clears
 * it. InitializeSqlite checks for the file before touching the connection and then takes one of
 * two paths. An existing file only receives pending migrations, while a new one gets the full
 * table set, null-column defaults and then all migrations.
 */
using System.IO;
using SQLite;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Data.Sqlite;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.NavigationMenu;

namespace Lantetec.Domain.Services
{
    public class MainDatabaseService : DatabaseService, IDatabaseService
    {
        private SQLiteConnection _sqliteConnection;

        public MainDatabaseService(string databasePath)
        {
            DatabaseFileName = Path.Combine(databasePath, "database.sqlite.db");
        }

        public override SQLiteConnection Connection
        {
            get
            {
                if (_sqliteConnection == null)
                {    
                    // Create lets the first read make the file, FullMutex serializes use of this
                    // connection across threads, and SharedCache lets connections in the process
                    // share one cache.
                    _sqliteConnection = new SQLiteConnection(DatabaseFileName,
                        SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex |
                        SQLiteOpenFlags.SharedCache);                    
                }

                return _sqliteConnection;
            }

            // Setting null, as DeInitializeSqlite does, makes the next read open a new connection.
            set { _sqliteConnection = value; }
        }

        public override void InitializeSqlite()
        {
            // Must run before reading Connection, since opening with Create makes the file and
            // IsEmpty would then report false.
            var createNewTables = IsEmpty();

            var db = Connection;
            // The history table is needed on both paths because Migrate reads and writes it.
            db.CreateTable<Database.Migration>();

            // An existing file is taken to have its tables already, and later schema changes reach
            // it only through migrations.
            if (!createNewTables)
            {
                Migrate();
                return;
            }

            // CreateTable maps each model class to a table named after it; the raw SQL updates
            // below rely on those names, such as Item and ItemGroup.
            db.CreateTable<User>();
            db.CreateTable<KeyValueItem>();
            db.CreateTable<ImportedSettingItem>();

            db.CreateTable<Data.Partial.Item>();
            db.CreateTable<Data.Partial.ItemGroup>();
            db.CreateTable<Data.Partial.ItemBrand>();
            db.CreateTable<ItemTag>();
            db.CreateTable<ItemTagMap>();
            db.CreateTable<Data.Partial.ItemSubGroup>();
            db.CreateTable<ItemImage>();
            db.CreateTable<ItemPrice>();
            db.CreateTable<Location>();
            db.CreateTable<Device>();
            db.CreateTable<DeviceMenuConfiguration>();
            db.CreateTable<ReceiptConfiguration>();
            db.CreateTable<ReceiptConfigurationRow>();
            db.CreateTable<ReceiptConfigurationElement>();
            db.CreateTable<TicketCategory>();
            db.CreateTable<Data.Partial.ItemAddon>();
            db.CreateTable<Data.Partial.Attraction>();
            db.CreateTable<ItemBarcodePrintSetting>();
            db.CreateTable<Data.Partial.ItemTicketInfo>();
            db.CreateTable<PickupLocation>();
            db.CreateTable<PickupLocationsList>();
            db.CreateTable<PickupLocationsListPickupLocation>();
            db.CreateTable<Reseller>();
            db.CreateTable<Data.Partial.ResellerBarcodeRange>();
            db.CreateTable<TicketBarcode>();
            db.CreateTable<TicketBarcodeRange>();
            db.CreateTable<TicketBarcodeRange>();
            db.CreateTable<FailedImportRecord>();
            db.CreateTable<ItemVariant>();
            db.CreateTable<ItemComponent>();
            db.CreateTable<Floor>();
            db.CreateTable<FloorObject>();
            db.CreateTable<ItemFormField>();
            db.CreateTable<Promotion>();
            db.CreateTable<PromotionList>();
            db.CreateTable<PromotionDetail>();
            db.CreateTable<PromotionTrigger>();
            db.CreateTable<PromotionSetting>();
            db.CreateTable<VatGroup>();
            db.CreateTable<VatRate>();
            db.CreateTable<UnknownItem>();
            db.CreateTable<PosTicketRecord>();
            db.CreateTable<TurnoverEntry>();
            db.CreateTable<Meal>();
            db.CreateTable<MealsList>();
            db.CreateTable<MealsListMeal>();
            db.CreateTable<ItemFormSchema>();
            db.CreateTable<ItemFormSchemaItem>();
            db.CreateTable<ItemFormFieldOption>();
            db.CreateTable<Currency>();
            db.CreateTable<VmrGroup>();
            db.CreateTable<VmrRate>();
            db.CreateTable<PosTicketProcessorState>();
            db.CreateTable<PosTransactionStorageItem>();
            db.CreateTable<PriceLine>();
            db.CreateTable<Airport>();
            db.CreateTable<Flight>();
            db.CreateTable<LocationGroup>();
            db.CreateTable<LocationGroupLocation>();
            db.CreateTable<LocationGroupItemTag>();
            db.CreateTable<PackageDeposit>();
            db.CreateTable<Order>();
            db.CreateTable<OrderLine>();
            db.CreateTable<OrderLineDevice>();
            db.CreateTable<CardSchema>();
            db.CreateTable<AgeGroup>();
            db.CreateTable<DbPaymentType>();
            db.CreateTable<NavigationMenu.NavigationMenu>();
            // Fills null ordering columns with 10000 and null IsActive and AllowRefund flags with
            // true, so these columns hold values before migrations run.
            db.Execute("update Item set MenuOrder = ? where MenuOrder is null", 10000);
            db.Execute("update ItemGroup set MenuOrder = ? where MenuOrder is null", 10000);
            db.Execute("update ItemSubGroup set MenuOrder = ? where MenuOrder is null", 10000);
            db.Execute("UPDATE ItemFormField SET [Order] = ? WHERE [Order] IS NULL", 10000);
            db.Execute("update ItemGroup set IsActive = ? where IsActive is null", true);
            db.Execute("update ItemSubGroup set IsActive = ? where IsActive is null", true);
            db.Execute("update Item set AllowRefund = ? where AllowRefund is null", true);
            db.Execute("UPDATE ItemFormSchemaItem SET [Order] = ? WHERE [Order] IS NULL", 10000);
            // On a new file the Migration table is empty, so every migration with this marker is
            // applied; the returned MigrationResult is not examined here.
            Migrate();
        }
    }
}
