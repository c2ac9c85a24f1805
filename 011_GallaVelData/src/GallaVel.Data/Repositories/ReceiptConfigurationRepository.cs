/*
 * Stores receipt configurations in SQLite and, on every query, attaches to each configuration the
 * rows whose ReceiptConfigurationId equals its Id, under the shared database lock; GetFirst reads
 * from the cache instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;
using GallaVel.Extensions;

namespace GallaVel.Data
{
    public class ReceiptConfigurationRepository : CachedSqliteRepository<ReceiptConfiguration>, IReceiptConfigurationRepository
    {
        public ReceiptConfigurationRepository(IDatabaseService databaseService)
            : base(databaseService)
        {
        }

        public ReceiptConfiguration GetFirst()
        {
            // Returns null when the cache is empty.
            return _cache.FirstOrDefault();
        }

        protected override IEnumerable<ReceiptConfiguration> Query(Expression<Func<ReceiptConfiguration, bool>> predicate = null)
        {
            lock (_dbLock)
            {
                var configurations = predicate == null
                    ? _connection.Table<ReceiptConfiguration>().ToList()
                    : _connection.Table<ReceiptConfiguration>().Where(predicate).ToList();

                var rows = _connection.Table<ReceiptConfigurationRow>().ToList();

                foreach (var config in configurations)
                {
                    // Each configuration gets a new list, which is empty rather than null when no
                    // rows match, and any earlier value is replaced.
                    config.ReceiptConfigurationRows =
                        rows.Where(c => c.ReceiptConfigurationId == config.Id).ToList();
                }

                return configurations;
            }
        }
    }
}
