/*
 * Base type for SQLite schema migrations: subclasses set Version and Name and override Run, which
 * receives an open connection. Migrations are ordered by parsing Version as a System.Version.
 * AlterIfNotExist lets a migration add a column only when it is missing, so running it again
 * leaves the schema unchanged. MigrationResult gathers the migrations that were applied together
 * with any exception.
 */
using System;
using System.Collections.Generic;
using Alvono.Forms.Interfaces;
using SQLite;

namespace Lantetec.Domain.Services.Database
{
    public class Migration : IComparable<Migration>
    {
        public virtual string Version { get; set; }

        public virtual string Name { get; set; }

        public DateTime Applied { get; set; }

        public virtual void Run(SQLiteConnection connection)
        {

        }

        protected bool AlterIfNotExist<T>(SQLiteConnection connection, string column, string columnDefinition)
        {
            var tableName = typeof(T).Name;
            var existing = connection.ExecuteScalar<int>("SELECT count(*) FROM pragma_table_info(?) c WHERE c.name = ?", tableName, column);
            if (existing == 0)
            {
                connection.Execute($"ALTER TABLE {tableName} ADD COLUMN {column} {columnDefinition}");    
            }
            return true;
        }

        public int CompareTo(Migration other)
        {
            // The versions are compared component by component as numbers, so "1.0.10" is newer
            // than "1.0.2", the opposite of a plain string comparison. A null or malformed Version
            // makes Parse throw.
            var otherVersion = System.Version.Parse(other.Version);
            var currentVersion = System.Version.Parse(Version);
            return currentVersion.CompareTo(otherVersion);
        }

        public bool IsNewer(Migration other)
        {
            var result = false;
            var compareResult = CompareTo(other);
            if (compareResult > 0)
            {
                result = true;
            }
            else if (compareResult < 0 || compareResult == 0)
            {
                result = false;
            }

            return result;
        }
    }

    public class MigrationResult
    {
        public List<Migration> AppliedMigration { get; set; } = new List<Migration>();

        public bool Success => Exception == null;

        public Exception Exception { get; set; }
    }
}
