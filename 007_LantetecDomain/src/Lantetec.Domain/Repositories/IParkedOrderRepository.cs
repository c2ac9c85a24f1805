/*
 * Generic ParkedOrder repository with an extra lookup by Guid.
 */
using Alvono.Forms.Interfaces;

using System;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IParkedOrderRepository : IRepository<ParkedOrder>
    {
        ParkedOrder Get(Guid guid);
    }
}
