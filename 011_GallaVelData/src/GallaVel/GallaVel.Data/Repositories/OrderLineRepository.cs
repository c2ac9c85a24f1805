/*
 * Tracks order lines as they pass through kitchen screens. OrderLineDevice rows tie lines to
 * screens. State updates set KitchenStateChanged, which GetChangedOnKitchenScreen reads and
 * ClearKitchenStateChangedFlag resets, so a change keeps being reported until it is cleared. The
 * other queries pick lines still in Received, Preparing or Prepared, filtered either by one
 * screen's links or by the SendToKitchenScreen flag.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class OrderLineRepository : SqliteRepository<OrderLine>, IOrderLineRepository
    {
        public OrderLineRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public void UpdateKitchenScreenId(List<System.Guid> orderLineGuids, int kitchenScreenId)
        {
            orderLineGuids.ForEach(guid =>
            {
                // Single throws when no line, or more than one, has the guid. That ends the loop,
                // while link rows already inserted for earlier guids stay in place.
                var orderLine = Query(ol => ol.Guid == guid).Single();
                _connection.Execute("INSERT INTO OrderLineDevice (OrderLineId, DeviceId) VALUES (?, ?) ", orderLine.OrderLineId, kitchenScreenId);
            });
        }

        public void UpdateKitchenState(System.Guid guid, PosTicketOrderKitchenState state)
        {
            try
            {
                // The state is written as its integer value and the guid as its string form. Any
                // exception is swallowed, and a guid that matches no row updates nothing, so the
                // caller cannot tell whether a row changed.
                _connection.Execute("UPDATE OrderLine SET KitchenState = ?, KitchenStateChanged = 1 WHERE Guid = ? ", (int) state, guid.ToString());
            }
            catch (System.Exception)
            {
            }
        }

        public void ClearKitchenStateChangedFlag(System.Guid guid)
        {
            try
            {
                // Resetting the flag stops GetChangedOnKitchenScreen from returning this line
                // until the next state update sets it again.
                _connection.Execute("UPDATE OrderLine SET KitchenStateChanged = 0 WHERE Guid = ? ", guid.ToString());
            }
            catch (System.Exception)
            {
            }
        }

        public IEnumerable<OrderLine> GetNotFinishedByKitchenScreenId(int kitchenScreenId)
        {
            // orderLineIds is a deferred sequence, not a list, so it is evaluated only when the
            // order-line filter below tests Contains on it.
            var orderLineIds = _connection.Table<OrderLineDevice>()
                        .Where(old => old.DeviceId == kitchenScreenId)
                        .Select(old => old.OrderLineId);

            // The result is also deferred: nothing is read until the caller enumerates it, and
            // KitchenDevices is not filled here.
            return _connection.Table<OrderLine>().Where(ol => orderLineIds.Contains(ol.OrderLineId) &&
                (ol.KitchenState == PosTicketOrderKitchenState.Received ||
                 ol.KitchenState == PosTicketOrderKitchenState.Preparing ||
                 ol.KitchenState == PosTicketOrderKitchenState.Prepared));
        }

        public IEnumerable<OrderLine> GetNotFinishedOnKitchenScreen()
        {
            var ols = _connection.Table<OrderLine>()
                .Where(ol => ol.SendToKitchenScreen &&
                             (ol.KitchenState == PosTicketOrderKitchenState.Received ||
                              ol.KitchenState == PosTicketOrderKitchenState.Preparing ||
                              ol.KitchenState == PosTicketOrderKitchenState.Prepared))
                .ToList();

            // For each line, every device linked through OrderLineDevice is looked up one by one.
            // Single throws if a linked DeviceId has no Device row, so one dangling link fails the
            // whole call.
            ols.ForEach(ol =>
                ol.KitchenDevices = _connection.Table<OrderLineDevice>()
                .Where(old => old.OrderLineId == ol.OrderLineId)
                .Select(old => _connection.Table<Device>().Single(d => d.Id == old.DeviceId))
                .ToList());

            return ols;
        }

        public IEnumerable<OrderLine> GetByKitchenState(PosTicketOrderKitchenState state)
        {
            // Same device loading as GetNotFinishedOnKitchenScreen, but it matches one exact state
            // instead of the three unfinished ones.
            var ols = _connection.Table<OrderLine>()
                .Where(ol => ol.SendToKitchenScreen && ol.KitchenState == state)
                .ToList();

            ols.ForEach(ol =>
                ol.KitchenDevices = _connection.Table<OrderLineDevice>()
                    .Where(old => old.OrderLineId == ol.OrderLineId)
                    .Select(old => _connection.Table<Device>().Single(d => d.Id == old.DeviceId))
                    .ToList());

            return ols;
        }

        public IEnumerable<OrderLine> GetChangedOnKitchenScreen()
        {
            // Unlike the other kitchen queries, this ignores SendToKitchenScreen and the state
            // itself and leaves KitchenDevices unset.
            var ols = _connection.Table<OrderLine>()
                .Where(ol => ol.KitchenStateChanged)
                .ToList();

            return ols;
        }
    }
}
