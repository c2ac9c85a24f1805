/*
 * Base class for the SQLite-backed stores. A subclass supplies the connection and its table setup,
 * and this class handles file-level work and schema migrations. Migrate scans the subclass's
 * assembly for Migration subclasses that carry the MigrationMarker interface. It compares them
 * with the rows already in the Migration table and runs the newer ones in one transaction,
 * recording each one as a new row. Backup, GetFileSize, IsEmpty and deletion all work from
 * DatabaseFileName, which the subclass sets in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Alvono.Forms.Interfaces;
using SQLite;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Data.Sqlite;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.Database;
using MigrationResult = Lantetec.Domain.Services.Database.MigrationResult;
using Lantetec.Domain.NavigationMenu;

namespace Lantetec.Domain.Services
{
    public abstract class DatabaseService
    {
        /// <summary>
        /// Subclasses open this lazily, and Migrate, Backup and DeInitializeSqlite all go through
        /// it.
        /// </summary>
        public abstract SQLiteConnection Connection { get; set; }
        public abstract void InitializeSqlite();
        /// <summary>
        /// A Migration subclass must implement this interface to be picked up by Migrate;
        /// subclasses override it to keep each database's migrations apart.
        /// </summary>
        protected virtual Type MigrationMarker => typeof(IMainDatabaseMigration);
        public string DatabaseFileName { get; set; }

        public void DeInitializeSqlite()
        {
            Connection?.Dispose();
            // Clearing the field makes the lazy getters in the subclasses open a new connection on
            // their next read.
            Connection = null;
        }

        /// <summary>
        /// Closes the connection before deleting the file, and acts only when Connection is
        /// non-null.
        /// </summary>
        public virtual Task EnsureDatabaseDeletedAsync()
        {
            if (Connection != null)
            {
                DeInitializeSqlite();
                File.Delete(DatabaseFileName);
                return Task.CompletedTask;
            }
            return Task.CompletedTask;
        }

        public Task<bool> ReinitializeDatabaseAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The caller owns the returned read-only stream and must dispose it.
        /// </summary>
        public FileStream BackupAndGetAsFileStream(ILogService logService)
        {
            return new FileStream(Backup(logService), FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Copies the live "main" database to DatabaseFileName plus ".bck" and returns that path. A
        /// failure to read the copy's size is only logged, so the path is still returned.
        /// </summary>
        public string Backup(ILogService logService)
        {
            var fileName = DatabaseFileName + ".bck";
            Connection.Backup(fileName, "main");

            try
            {
                var info = new FileInfo(fileName);
                logService.Information(this, $"Db size {info.Length} at {fileName}", "Backup");
            }
            catch (Exception e)
            {
                logService.Exception(this, e, method: "Backup", message: "Failed to get size");
            }

            return fileName;
        }

        public long GetFileSize()
        {
            if (!File.Exists(DatabaseFileName))
            {
                return 0;
            }

            var info = new FileInfo(DatabaseFileName);
            return info.Length;
        }

        public void DeleteBackup()
        {
            File.Delete(DatabaseFileName + ".bck");
        }

        /// <summary>
        /// True when the database file does not exist yet. Callers must check it before reading
        /// Connection, because opening with the Create flag makes the file.
        /// </summary>
        protected bool IsEmpty()
        {
            return !File.Exists(DatabaseFileName);
        }

        public MigrationResult Migrate()
        {
            var result = new Database.MigrationResult();
            try
            {
                // Only direct subclasses of Migration count; a type that derives from another
                // migration class is skipped even if it carries the marker.
                var migrationTypes = GetType()
                    .Assembly.GetTypes()
                    .Where(x => x.BaseType == typeof(Database.Migration) && MigrationMarker.IsAssignableFrom(x))
                    .ToList();
                if (migrationTypes.Any())
                {
                    var migrations = new List<Database.Migration>();
                    foreach (var migationType in migrationTypes)
                    {
                        // Each migration needs a public parameterless constructor. Version must be
                        // unique, and a duplicate throws, which the catch below turns into
                        // result.Exception.
                        var migration = (Database.Migration) Activator.CreateInstance(migationType);
                        if (migrations.Any(x =>
                            x.Version.Equals(migration.Version)))
                        {
                            throw new InvalidOperationException("Migration with version " + migration.Version +
                                                                " already exist.");
                        }

                        migrations.Add(migration);
                    }

                    // The newest applied row is found by sorting the stored Migration rows
                    // themselves, so Migration must be comparable; an empty table gives null.
                    var migrationHistory = Connection.Table<Database.Migration>().ToList();
                    var lastMigrationRun =
                        migrationHistory
                            .OrderByDescending(x => x)
                            .FirstOrDefault();
                    if (lastMigrationRun != null)
                    {
                        // Only migrations that IsNewer ranks after the last recorded row run,
                        // sorted ascending; earlier ones are taken as already applied.
                        var migrationsToApply =
                            migrations
                                .Where(x => x.IsNewer(lastMigrationRun))
                                .OrderBy(x => x);
                        if (migrationsToApply.Any())
                        {
                            ExecuteMigrations(migrationsToApply);
                            result.AppliedMigration.AddRange(migrationsToApply);
                        }
                    }
                    else
                    {
                        // No history means the Migration table is fresh, so every discovered
                        // migration runs.
                        var migrationsToApply = migrations.OrderBy(x => x);
                        ExecuteMigrations(migrationsToApply);
                        result.AppliedMigration.AddRange(migrationsToApply);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are returned rather than thrown, so callers must inspect
                // result.Exception.
                result.Exception = e;
            }

            return result;
        }

        /// <summary>
        /// All migrations run inside one transaction, so a failure in any of them rolls back the
        /// others along with their history rows and rethrows into Migrate's catch.
        /// </summary>
        private void ExecuteMigrations(IOrderedEnumerable<Database.Migration> migrationsToApply)
        {
            Connection.RunInTransaction(() =>
            {
                foreach (var migration in migrationsToApply)
                {
                    migration.Run(Connection);
                    migration.Applied = DateTime.Now;
                    // Inserted as the base Migration type so the row lands in the history table
                    // that Migrate reads.
                    Connection.Insert(migration, typeof(Database.Migration));
                }
            });
        }
    }
}
