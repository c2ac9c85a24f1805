using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using SQLite;
using Lantetec.Domain.Services.Database;
using FileStream = System.IO.FileStream;

namespace Lantetec.Domain.Interfaces
{
    public interface IDatabaseService
    {
        string DatabaseFileName { get; set; }
        
        /// <summary>
        /// Publicly settable, so the connection can be replaced apart from InitializeSqlite and
        /// DeInitializeSqlite.
        /// </summary>
        SQLiteConnection Connection { get; set; }

        Task<bool> ReinitializeDatabaseAsync();
        Task EnsureDatabaseDeletedAsync();

        /// <summary>
        /// Setting up SQLite-net.
        /// </summary>
        void InitializeSqlite();

         /// <summary>
         /// Destroying SQLite-net connection.
         /// </summary>
         void DeInitializeSqlite();

        /// <summary>
        /// Migrates the database to the latest version.
        /// </summary>
        MigrationResult Migrate();

        /// <summary>
        /// The returned FileStream is IDisposable and handed to the caller, who must dispose it to
        /// release the file.
        /// </summary>
        FileStream BackupAndGetAsFileStream(ILogService logService);
        string Backup(ILogService logService);
        long GetFileSize();
        void DeleteBackup();
    }
}
