/*
 * Repository of promotions that can return the active ones as a read-only list.
 */
using System.Collections.Generic;

using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface IPromotionRepository : IRepository<Promotion>
    {
        IReadOnlyList<Promotion> GetAllActive();
    }
}
