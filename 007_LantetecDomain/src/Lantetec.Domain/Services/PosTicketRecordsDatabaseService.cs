/*
 * Separate database for POS ticket records, stored as posticketRecords.sqlite.db in a folder that
 * the constructor creates if needed. Its connection is keyed with the password passed to
 * InitializeSqlite(string) and stores DateTime and TimeSpan values as ticks. It collects only
 * migrations marked with IPosRecordDatabaseMigration, so main-database migrations never run here.
 */
using System;
using System.IO;
using Alvono.Forms.Interfaces;
using SQLite;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class PosTicketRecordsDatabaseService : DatabaseService, IPosTicketRecordsDatabaseService, IDatabaseService
    {
        private string _password;
        private SQLiteConnection _sqliteConnection;

        public PosTicketRecordsDatabaseService(string databasePath)
        {
            if (!Directory.Exists(databasePath))
            {
                Directory.CreateDirectory(databasePath);
            }

            DatabaseFileName = Path.Combine(databasePath, "posticketRecords.sqlite.db");
        }

        public override SQLiteConnection Connection
        {
            get
            {
                if (_sqliteConnection == null)
                {
                    // _password must already be set here. Once the connection is cached, a changed
                    // password has no effect until DeInitializeSqlite clears it.
                    var connectionString = new SQLiteConnectionString(DatabaseFileName,
                        SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex |
                        SQLiteOpenFlags.SharedCache,
                        storeDateTimeAsTicks: true, key: _password,
                        dateTimeStringFormat: "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff",
                        storeTimeSpanAsTicks: true);

                    _sqliteConnection = new SQLiteConnection(connectionString);
                }

                return _sqliteConnection;
            }

            set { _sqliteConnection = value; }
        }

        protected override Type MigrationMarker => typeof(Database.PosTicketDatabaseMigrations.IPosRecordDatabaseMigration);

        public override void InitializeSqlite()
        {
            // The keyless overload is refused so that the connection is never opened without the
            // password.
            throw new NotImplementedException("Call initialize with password instead.");
        }

        public void InitializeSqlite(string password)
        {
            // Stored before anything reads Connection, because the first read opens the file with
            // this key.
            _password = password;
            var createNewTables = IsEmpty();

            var db = Connection;
            db.CreateTable<Database.Migration>();

            // Record tables are created only for a new file; an existing file changes only through
            // Migrate.
            if (createNewTables)
            {
                db.CreateTable<PosTicketRecord>();
                db.CreateTable<Parameters>();
                db.CreateTable<PosTicketProcessorState>();
                db.CreateTable<ParkedOrder>();
            }

            Migrate();
        }
    }
}
