/*
 * Reads a POS ticket processor's stored state straight from its SQLite table, returning the first
 * row whose ProcessorName equals the given name, or null when none does.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class OldPosTicketProcessorStateRepository : SqliteRepository<PosTicketProcessorState>, IOldPosTicketProcessorStateRepository
    {
        public OldPosTicketProcessorStateRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public PosTicketProcessorState Get(string name)
        {
            return _connection
                .Table<PosTicketProcessorState>()
                .FirstOrDefault(s => s.ProcessorName == name);
        }
    }
}
