/*
 * Generic VmrRate repository with lookups either by rate id or by a VmrGroup id, and each returns
 * one VmrRate.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IVmrRateRepository : IRepository<VmrRate>
    {
        VmrRate GetVmrRate(int vmrRateId);

        VmrRate GetVmrRateByVmrGroup(int vmrGroupId);
    }
}
