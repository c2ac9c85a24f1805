/*
 * Gives access to stored Parameters; GetParameters returns the first row GetAll yields, or null
 * when there are none.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ParametersRepository : SqliteRepository<Parameters>, IParametersRepository
    {
        public ParametersRepository(IPosTicketRecordsDatabaseService databaseService) : base(databaseService)
        {
        }

        public Parameters GetParameters()
        {
            return GetAll().FirstOrDefault();
        }
    }
}
