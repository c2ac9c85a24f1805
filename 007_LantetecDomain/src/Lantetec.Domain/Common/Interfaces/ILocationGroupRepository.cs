/*
 * Repository for location groups; it adds nothing to IRepository.
 */
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface ILocationGroupRepository : IRepository<LocationGroup>
    {
    }
}
