using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Forms.Models;

namespace Alvono.Forms.Interfaces
{
    public interface IHealthCheckService
    {
        /// <summary>
        /// Changed carries no data; handlers re-read through GetHealthChecksAsync or Get.
        /// RaiseChanged lets any caller fire it.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Get health checks async
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<HealthCheck>> GetHealthChecksAsync();
        /// <summary>
        /// Get health check
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<HealthCheck> Get(int id);
        /// <summary>
        /// Insert or update health check async
        /// </summary>
        /// <param name="healthCheck"></param>
        /// <returns></returns>
        Task InsertOrUpdateAsync(HealthCheck healthCheck);
        /// <summary>
        /// Remove health check async
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task RemoveAsync(int id);
        /// <summary>
        /// Raise changed event
        /// </summary>
        void RaiseChanged();
    }
}
