/*
 * Stores and reads Order records; Add and Update both return an Order, and Get is overloaded for
 * Guid and long keys.
 */
using System;
using System.Collections.Generic;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IOrderRepository
    {
        Order Add(Order order);

        Order Update(Order order);

        IEnumerable<Order> GetByPosTicketGuid(Guid posTicketGuid);

        Order Get(Guid guid);

        Order Get(long id);

        List<Order> GetAllOnHold();
    }
}
