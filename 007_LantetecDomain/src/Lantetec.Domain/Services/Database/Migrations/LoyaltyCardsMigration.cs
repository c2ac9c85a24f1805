/*
 * Version 1.0.1 main-database migration that adds an EarnLoyaltyPoints column to the Item table
 * when it is missing. Because the column is NOT NULL with default 0, rows that already exist take
 * the value 0.
 */
using System;
using SQLite;
using Lantetec.Domain.Data.Partial;

namespace Lantetec.Domain.Services.Database.Migrations
{
    public class LoyaltyCardsMigration : Migration, IMainDatabaseMigration
    {
        public override string Name { get; set; } = "LoyaltyCards";

        public override string Version { get; set; } = "1.0.1";

        public override void Run(SQLiteConnection connection)
        {
            base.Run(connection);
            AlterIfNotExist<Item>(connection, "EarnLoyaltyPoints", "boolean NOT NULL default 0");
        }
    }
}
