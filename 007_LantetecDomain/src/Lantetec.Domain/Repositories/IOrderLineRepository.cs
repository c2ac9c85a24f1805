/*
 * Kitchen screen access to order lines: assigning lines to a screen, setting and querying their
 * kitchen state, and reading and clearing a per-line changed flag.
 */
using System;
using System.Collections.Generic;

using Alvono.Base.Base.Enums;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IOrderLineRepository
    {
        /// <summary>
        /// Assigns the whole list of order lines, given by guid, to one kitchen screen in a single
        /// call.
        /// </summary>
        void UpdateKitchenScreenId(List<Guid> orderLineGuids, int kitchenScreenId);

        void UpdateKitchenState(Guid guid, PosTicketOrderKitchenState state);

        IEnumerable<OrderLine> GetNotFinishedByKitchenScreenId(int kitchenScreenId);

        IEnumerable<OrderLine> GetNotFinishedOnKitchenScreen();

        IEnumerable<OrderLine> GetByKitchenState(PosTicketOrderKitchenState state);

        IEnumerable<OrderLine> GetChangedOnKitchenScreen();

        void ClearKitchenStateChangedFlag(Guid guid);
    }
}
