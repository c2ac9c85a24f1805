/*
 * Serves VmrRate rows from the cache, either by id or as the rate currently in force for a group.
 */
using System;
using System.Linq;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class VmrRateRepository : CachedSqliteRepository<VmrRate>, IVmrRateRepository
    {
        public VmrRateRepository(IDatabaseService databaseService)
            : base(databaseService)
        {
        }

        /// <summary>
        /// Get vmrrate by id
        /// </summary>
        /// <param name="vmrRateId"> VmrRateId</param>
        /// <returns>VmrRate</returns>
        public VmrRate GetVmrRate(int vmrRateId)
        {
            var vmrrate = _cache.FirstOrDefault(u => u.VmrRateId == vmrRateId);
            return vmrrate;
        }

        /// <summary>
        /// Get current vmrrate by vmrgroup id
        /// </summary>
        /// <param name="vmrGroupId">VmrGroupId</param>
        /// <returns>VmrRate</returns>
        public VmrRate GetVmrRateByVmrGroup(int vmrGroupId)
        {
            // Rates that start in the future are ignored, and the latest start among the rest
            // wins. Example: rates of the group starting 10 days ago, 3 days ago and tomorrow give
            // the one from 3 days ago. The result is null if none has started.
            var vmrRate = _cache
                .Where(u => u.VmrGroupId == vmrGroupId && u.StartDate <= DateTime.Now)
                .OrderByDescending(el => el.StartDate)
                .FirstOrDefault();

            return vmrRate;
        }
    }
}
