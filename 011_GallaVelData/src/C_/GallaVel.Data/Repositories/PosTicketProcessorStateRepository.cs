/*
 * Stores PosTicketProcessorState rows that are looked up by ProcessorName; Get reads the table
 * directly and returns the first row with that name, or null when none exists.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class PosTicketProcessorStateRepository : SqliteRepository<PosTicketProcessorState>, Lantetec.Domain.Repositories.IPosTicketProcessorStateRepository
    {
        public PosTicketProcessorStateRepository(IPosTicketRecordsDatabaseService databaseService) : base(databaseService)
        {
        }

        public PosTicketProcessorState Get(string name)
        {
            return _connection.Table<PosTicketProcessorState>().FirstOrDefault(s => s.ProcessorName == name);
        }
    }
}
