/*
 * Generic VmrGroup repository with a lookup by int id.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IVmrGroupRepository : IRepository<VmrGroup>
    {
        VmrGroup GetVmrGroup(int vmrGroupId);
    }
}
