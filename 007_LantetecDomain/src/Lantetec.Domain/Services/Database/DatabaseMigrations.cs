namespace Lantetec.Domain.Services.Database
{
    /// <summary>
    /// Marks a migration of the main database (database.sqlite.db); MainDatabaseService runs these.
    /// </summary>
    public interface IMainDatabaseMigration
    {
    }
}

namespace Lantetec.Domain.Services.Database.PosTicketDatabaseMigrations
{
    /// <summary>
    /// Marks a migration of the PosTicket records database (posticketRecords.sqlite.db); PosTicketRecordsDatabaseService runs these.
    /// </summary>
    public interface IPosRecordDatabaseMigration
    {
    }
}
