/*
 * Stores VmrGroup rows in SQLite. Every query fills each group's VmrRates, and id lookups are
 * answered from the cache rather than the database.
 */
using System.Linq;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class VmrGroupRepository : CachedSqliteRepository<VmrGroup>, IVmrGroupRepository
    {
        public VmrGroupRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// Get vmrgroup by id
        /// </summary>
        /// <param name="vmrGroupId"> VmrGroupId</param>
        /// <returns>VmrGroup</returns>
        public VmrGroup GetVmrGroup(int vmrGroupId)
        {
            // Returns null when no cached group has this id.
            var vatGroup = _cache.FirstOrDefault(u => u.VmrGroupId == vmrGroupId);
            return vatGroup;
        }

        /// <summary>
        /// Query Vmrgroups from sqlite db
        /// </summary>
        /// <param name="predicate"> Criteria for sqlite</param>
        /// <returns>VmrGroup IEnumerable</returns>
        protected override System.Collections.Generic.IEnumerable<VmrGroup> Query(System.Linq.Expressions.Expression<System.Func<VmrGroup, bool>> predicate = null)
        {
            var vmrGroups = predicate == null
                ? _connection.Table<VmrGroup>().ToList()
                : _connection.Table<VmrGroup>().Where(predicate).ToList();

            // All rates are read once and matched to the groups in memory; the predicate filters
            // only the groups.
            var vmrRates = _connection.Table<VmrRate>().ToList();

            foreach (var vatGroup in vmrGroups)
            {
                // Every group gets a new list, which is empty when no rate carries its VmrGroupId,
                // and any earlier value is replaced.
                vatGroup.VmrRates = vmrRates.Where(r => r.VmrGroupId == vatGroup.VmrGroupId).ToList();
            }

            return vmrGroups;
        }
    }
}
