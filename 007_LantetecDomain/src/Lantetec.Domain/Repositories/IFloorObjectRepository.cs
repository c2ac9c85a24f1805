/*
 * Extends the generic FloorObject repository with a query returning the floor objects for one
 * floor id.
 */
using System.Collections.Generic;

using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IFloorObjectRepository : IRepository<FloorObject>
    {
        IEnumerable<FloorObject> GetFloorObjects(int floorId);
    }
}
