/*
 * Repository of item tags that returns the tags for one location id.
 */
using System.Collections.Generic;

using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface IItemTagRepository : IRepository<ItemTag>
    {
        List<ItemTag> GetTags(long locationId);
    }
}
