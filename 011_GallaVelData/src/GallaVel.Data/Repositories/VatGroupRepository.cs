using System.Linq;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class VatGroupRepository : CachedSqliteRepository<VatGroup>, IVatGroupRepository
    {
        public VatGroupRepository(IDatabaseService databaseService)
            : base(databaseService)
        {
        }

        /// <summary>
        /// Get vatgroup by id
        /// </summary>
        /// <param name="vatGroupId"> VatgroupId</param>
        /// <returns>VatGroup</returns>
        public VatGroup GetVatGroup(int vatGroupId)
        {
            // Served from the cache, not the database; null when no group has this id.
            var vatGroup = _cache.FirstOrDefault(u => u.VatGroupId == vatGroupId);
            return vatGroup;
        }

        /// <summary>
        /// Get vatgroup by number
        /// </summary>
        /// <param name="number"> Number of the vatgroup</param>
        /// <returns>VatGroup</returns>
        public VatGroup GetVatGroupByNumber(string number)
        {
            // Exact, case-sensitive string comparison; null when nothing matches.
            var vat = _cache.FirstOrDefault(u => u.Number == number);
            return vat;
        }

        /// <summary>
        /// Query vatgroups from sqlite db
        /// </summary>
        /// <param name="predicate"> Criteria for sqlite</param>
        /// <returns>VatGroup IEnumerable</returns>
        protected override System.Collections.Generic.IEnumerable<VatGroup> Query(System.Linq.Expressions.Expression<System.Func<VatGroup, bool>> predicate = null)
        {
            var vatgroups = predicate == null
                ? _connection.Table<VatGroup>().ToList()
                : _connection.Table<VatGroup>().Where(predicate).ToList();

            // All rates are read once and split per group in memory; a group without rates gets an
            // empty list, never null.
            var vatrates = _connection.Table<VatRate>().ToList();

            foreach (var vatGroup in vatgroups)
            {
                vatGroup.VatRates = vatrates.Where(r => r.VatGroupId == vatGroup.VatGroupId).ToList();
            }

            return vatgroups;
        }
    }
}
