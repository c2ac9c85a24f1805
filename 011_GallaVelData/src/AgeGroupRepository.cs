/*
 * Gives age groups the shared cached SQLite repository behaviour, adding nothing of its own beyond
 * passing the database service to the base.
 */
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class AgeGroupRepository : CachedSqliteRepository<AgeGroup>
    {
        public AgeGroupRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }
    }
}
