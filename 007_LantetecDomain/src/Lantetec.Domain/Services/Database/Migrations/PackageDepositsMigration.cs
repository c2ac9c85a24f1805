/*
 * Version 1.0.5 main-database migration that calls CreateTable for CardSchema, PackageDeposit,
 * LocationGroupLocation, LocationGroupItemTag and AgeGroup. sqlite-net creates each table only
 * when it does not exist, so databases that already have them keep their rows.
 */
using System;
using SQLite;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class MissingTablesOldVersionMigration : Migration, IMainDatabaseMigration
    {
        public override string Name { get; set; } = "PackageDepositsMigration";

        public override string Version { get; set; } = "1.0.5";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            connection.CreateTable<CardSchema>();
            connection.CreateTable<PackageDeposit>();
            connection.CreateTable<LocationGroupLocation>();
            connection.CreateTable<LocationGroupItemTag>();
            connection.CreateTable<AgeGroup>();
        }
    }
}
