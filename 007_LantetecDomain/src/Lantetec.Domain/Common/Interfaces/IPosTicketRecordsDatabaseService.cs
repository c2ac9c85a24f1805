/*
 * Database service for POS ticket records, whose SQLite storage is set up with a password passed
 * to InitializeSqlite.
 */
namespace Lantetec.Domain.Interfaces
{
    public interface IPosTicketRecordsDatabaseService :IDatabaseService
    {
        void InitializeSqlite(string password);
    }
}
