/*
 * Looks up parked orders, the rows PosTicketRecordRepository inserts, updates and deletes; Get
 * reads the connection's table directly and returns null when no row has the guid.
 */
using System;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ParkedOrderRepository : SqliteRepository<ParkedOrder>, Lantetec.Domain.Repositories.IParkedOrderRepository
    {
        public ParkedOrderRepository(IPosTicketRecordsDatabaseService databaseService) : base(databaseService)
        {
        }

        public ParkedOrder Get(Guid guid)
        {
            return _connection.Table<ParkedOrder>().FirstOrDefault(o => o.Guid == guid);
        }
    }
}
