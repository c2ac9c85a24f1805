/*
 * Stores orders in SQLite with their order lines and the kitchen devices each line goes to, kept
 * as OrderLineDevice link rows. Writes go top-down: the base class stores the Order, the lines are
 * stamped with its OrderId, and then link rows follow for each line. Guid lookups read back the
 * other way through LoadRelatedData, while lookups by id or by state return bare Order rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class OrderRepository : SqliteRepository<Order>, IOrderRepository
    {
        public OrderRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public IEnumerable<Order> GetByPosTicketGuid(Guid posTicketGuid)
        {
            var orders = Query(x => x.PosTicketGuid == posTicketGuid).ToList();
            orders.ForEach(ol => LoadRelatedData(ol));
            return orders;
        }

        /// <summary>
        /// Matches on PosTicketGuid and takes the first hit; when nothing matches, LoadRelatedData
        /// passes the null straight back.
        /// </summary>
        public Order Get(Guid guid)
        {
            var order = Query(x => x.PosTicketGuid == guid).FirstOrDefault();
            return LoadRelatedData(order);
        }

        /// <summary>
        /// Unlike the guid lookups, this does not call LoadRelatedData, so OrderLines and
        /// KitchenDevices are not loaded here.
        /// </summary>
        public Order Get(long id)
        {
            return Query(x => x.OrderId == id).FirstOrDefault();
        }

        /// <summary>
        /// Line rows need the key of the stored order, so the order is inserted first through the
        /// base class and its result's OrderId is copied onto every line before InsertAll.
        /// </summary>
        public override Order Add(Order record)
        {
            var result = base.Add(record);
            if (record.OrderLines != null && record.OrderLines.Any())
            {
                record.OrderLines.ForEach(ol => ol.OrderId = result.OrderId);
                _connection.InsertAll(record.OrderLines);
                record.OrderLines.ForEach(ol =>
                {
                    if (ol.KitchenDevices != null && ol.KitchenDevices.Any())
                    {
                        ol.KitchenDevices.ForEach(d =>
                        {
                            _connection.Insert(new OrderLineDevice{ Device = d, OrderLine = ol, 
                                                                    DeviceId = d.Id, OrderLineId = ol.OrderLineId});
                        });
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Lines with an OrderId above zero count as stored and are updated; lines still at zero
        /// are new, so they take the order's id and are inserted.
        /// </summary>
        public override Order Update(Order record)
        {
            var result = base.Update(record);
            if (record.OrderLines != null && record.OrderLines.Any())
            {
                _connection.UpdateAll(record.OrderLines.Where(ol => ol.OrderId > 0));
                record.OrderLines.Where(ol => ol.OrderId == 0).ToList().ForEach(ol =>
                {
                    ol.OrderId = result.OrderId;
                    _connection.Insert(ol);
                });
                record.OrderLines.ForEach(ol =>
                {
                    // Links are rebuilt, not diffed: every link for the line is deleted, then one
                    // is written per current device, so a null or empty KitchenDevices leaves the
                    // line with none.
                    _connection.Execute("DELETE FROM OrderLineDevice WHERE OrderLineId = ?", ol.OrderLineId);
                    if (ol.KitchenDevices != null && ol.KitchenDevices.Any())
                    {
                        ol.KitchenDevices.ForEach(d =>
                        {
                            _connection.InsertOrReplace(new OrderLineDevice
                                {
                                    DeviceId = d.Id, OrderLineId = ol.OrderLineId
                                }
                            );
                        });
                    }
                });
            }

            return result;
        }

        public List<Order> GetAllOnHold()
        {
            return Query(x => x.State == OrderState.OnHold).ToList();
        }

        private Order LoadRelatedData(Order order)
        {
            if (order != null)
            {
                order.OrderLines = _connection.Table<OrderLine>()
                    .Where(ol => ol.OrderId == order.OrderId)
                    .ToList();
                if (order.OrderLines.Any())
                {
                    order.OrderLines.ForEach(ol =>
                    {
                        // Single means each link's DeviceId must match exactly one Device row, or
                        // the lookup throws.
                        ol.KitchenDevices = _connection.Table<OrderLineDevice>()
                            .Where(old => old.OrderLineId == ol.OrderLineId)
                            .Select(old => _connection.Table<Device>().Single(d => d.Id == old.DeviceId))
                            .ToList();
                    });
                }
            }

            return order;
        }
    }
}
