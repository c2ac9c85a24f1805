/*
 * Turns a point-of-sale ticket into a stored order with lines, and serves order data to kitchen
 * screens and devices that want to restore a sale. Create merges a ticket's sale block into the
 * order it finds by ticket guid, or into a new order, then sets the order's state. A refund ticket
 * folds its amounts and quantities into the original order's figures instead of replacing them.
 * The kitchen query methods group matching order lines by order and attach each group to its
 * freshly loaded order. ReserveOrderForRestore gives one device at a time the right to take an
 * order, and Create clears that reservation again on update.
 */
using Alvono.SaleModel;
using Alvono.Forms.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;
using Alvono.Base.Extensions;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Enums;
using QuabeZo.Shared.Models.Orders;
using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.Services
{
    public class LocalOrderService : ILocalOrderService
    {
        private readonly IOrderRepository _orderRepository;
        /// <summary>
        /// Source of the transaction record for a ticket, looked up by ticket guid and company,
        /// which supplies the order number, refund reference and external id.
        /// </summary>
        private readonly ITransactionStorage _dataAccess;
        private readonly IGlobalState _globalState;
        private readonly IRepository<Data.Device> _deviceRepository;
        private readonly IOrderLineRepository _orderLineRepository;
        private readonly ILogService _logService;

        public LocalOrderService(
            IOrderRepository orderRepository,
            ITransactionStorage dataAccess,
            IGlobalState globalState,
            IRepository<Data.Device> deviceRepository,
            IOrderLineRepository orderLineRepository,
            ILogService logService)
        {
            _orderRepository = orderRepository;
            _dataAccess = dataAccess;
            _globalState = globalState;
            _deviceRepository = deviceRepository;
            _orderLineRepository = orderLineRepository;
            _logService = logService;
        }

        /// <summary>
        /// Returns the added or updated order, or, for a refund ticket that finishes without
        /// payment, whatever order the lookup found, unchanged.
        /// </summary>
        public Order Create(PosTicket posTicket)
        {
            var isNewOrder = false;

            var posTicketSale = posTicket.GetFirstOfType<PosTicketSale>().Sale;

            var isRefund = posTicket.GetFirstOfType<PosTicketRefundInfo>() != null;

            // A refund looks up the order of the original sale, whose guid is in the refund info;
            // any other ticket looks up by its own guid.
            var posTicketGuid = isRefund ? posTicket.GetFirstOfType<PosTicketRefundInfo>().Guid : posTicket.Guid;

            // Uses the current ticket's guid, not the looked-up one, so a refund takes its order
            // number and references from the refund transaction.
            var transactionItem = _dataAccess.Get(posTicket.Guid, _globalState.CompanyId).Result;

            var dbOrder = _orderRepository.GetByPosTicketGuid(posTicketGuid).FirstOrDefault();

            if (isRefund && posTicket.TicketTypeEnum == TicketTypeEnum.FinishOrderWithoutPayment)
            {
                // reservation was cancelled when refunding. No need of order update, the order is already marked as Deleted
                return dbOrder;
            }

            if (dbOrder == null)
            {
                isNewOrder = true;
                dbOrder = new Order()
                {
                    OrderLines = new List<OrderLine>()
                };
            }

            // After a refund the stored ticket guid becomes the refund ticket's guid, not the
            // original sale's.
            dbOrder.PosTicketGuid = posTicket.Guid;
            dbOrder.OrderData = posTicketSale.Serialize();

            dbOrder.RefundReference = transactionItem.TransactionIdentifier;


            dbOrder.OrderNumber = transactionItem.TransactionIdentifier;

            if (isNewOrder)
            {
                dbOrder.CreateDate = DateTime.UtcNow;
                dbOrder.CreatedBy = posTicket.UserId;
                dbOrder.CreatedInShiftId = posTicket.ShiftId;

                dbOrder.DeviceId = posTicket.DeviceId;

                // Only new orders get a fresh guid; an updated order keeps its guid, creator and
                // creation shift.
                dbOrder.Guid = Guid.NewGuid();
            }
            else
            {
                dbOrder.Modified = DateTime.UtcNow;
                dbOrder.ModifiedByUserId = posTicket.UserId;
                dbOrder.ModifiedInShiftId = posTicket.ShiftId;
                dbOrder.ModifiedOnDeviceId = posTicket.DeviceId;
                // Saving a new version of the sale releases any reservation taken through
                // ReserveOrderForRestore.
                dbOrder.ReservationOnDeviceId = null;
            }

            if (posTicketSale.HasCustomer)
            {
                dbOrder.CustomerId = posTicketSale.Customer.Id;
                dbOrder.CustomerEmail = posTicketSale.Customer.Email;
                dbOrder.CustomerName = posTicketSale.Customer.Name;
            }

            dbOrder.Exported = false;
            dbOrder.ExternalId = transactionItem.ExternalIdentifier;
            // A refund adds its payment sum to the amount already paid. Any other ticket replaces
            // it with the sum of the sale's payments.
            dbOrder.PaidAmount = isRefund ? dbOrder.PaidAmount + posTicketSale.Payments.Sum(s => s.Amount) : posTicketSale.Payments.Sum(s => s.Amount);

            dbOrder.TotalAmount = isRefund ? dbOrder.TotalAmount + posTicketSale.TotalAmount : posTicketSale.TotalAmount;
            // Derived after both totals are settled, e.g. total 50 and paid 30 give an open amount
            // of 20.
            dbOrder.OpenAmount = dbOrder.TotalAmount - dbOrder.PaidAmount;
            // Zero, negative or missing price line ids become null, e.g. 0 gives null and 5 gives
            // 5.
            dbOrder.PriceLineId = posTicketSale.PriceLineId == null || posTicketSale.PriceLineId <= 0 ? null : (int?)posTicketSale.PriceLineId;
            dbOrder.Source = OrderSource.Alvono;
            dbOrder.TableName = posTicketSale.TabInfo2;
            dbOrder.FloorObjectId = posTicketSale.FloorObjectId;
            dbOrder.UseVat = posTicketSale.UseVat;

            // Create order lines.
            foreach (var sl in posTicketSale.SaleLines)
            {
                // Lines are matched to existing order lines by sale line guid, so a ticket sent
                // again updates its lines instead of adding duplicates.
                var dbOrderLine = dbOrder.OrderLines.FirstOrDefault(s => s.Guid == sl.Guid);
                if (dbOrderLine == null)
                {
                    dbOrderLine = new OrderLine();
                    dbOrder.OrderLines.Add(dbOrderLine);
                }

                dbOrderLine.AllowDiscount = sl.AllowDiscount;
                dbOrderLine.AllowRefund = sl.AllowRefund;
                // Refunded or returned lines add to the stored amount; others replace it. E.g.
                // price 5, qty 2, discount 1 gives 9.
                dbOrderLine.Amount = (sl.Refunded || sl.Returned) ? dbOrderLine.Amount + (sl.Price * sl.Qty) - sl.Discount : (sl.Price * sl.Qty) - sl.Discount;
                dbOrderLine.Discount = (sl.Refunded || sl.Returned) ? dbOrderLine.Discount + sl.Discount : sl.Discount;
                dbOrderLine.Qty = (sl.Refunded || sl.Returned) ? dbOrderLine.Qty + sl.Qty : sl.Qty;
                // A line counts as refunded only once its summed quantity reaches zero, e.g.
                // stored qty 2 plus refund qty -2 gives 0; a partial refund leaves the flag false.
                dbOrderLine.Refunded = sl.Refunded && dbOrderLine.Qty == 0.0M;
                dbOrderLine.VatAmount = (sl.Refunded || sl.Returned) ? dbOrderLine.VatAmount + GetVatAmount(sl) : GetVatAmount(sl);
                dbOrderLine.Returned = sl.Returned;
                // Empty or missing collections are stored as null rather than as a serialized
                // empty list; the same holds for components, form data and tags.
                dbOrderLine.Attributes = sl.Attributes == null || !sl.Attributes.Any() ? null : sl.Attributes.Serialize();
                dbOrderLine.Barcode = sl.Barcode;
                dbOrderLine.Components = sl.SaleLineComponents == null || !sl.SaleLineComponents.Any() ? null : sl.SaleLineComponents.Serialize();
                dbOrderLine.Content = sl.Content;
                dbOrderLine.ContentType = sl.ContentType;
                dbOrderLine.FormData = sl.FormData == null || !sl.FormData.Any() ? null : sl.FormData.Serialize();
                dbOrderLine.FormDataPerUnit = sl.FormDataPerUnit == null || !sl.FormDataPerUnit.Any() ? null : sl.FormDataPerUnit.Serialize();
                dbOrderLine.Guid = sl.Guid;
                dbOrderLine.IsRelatedSaleLine = false;
                dbOrderLine.ItemBrandId = sl.ItemBrandId == null ? default(long?) : (long?)sl.ItemBrandId;
                dbOrderLine.ItemBrandNumber = sl.ItemBrandNumber == null ? null : sl.ItemBrandNumber.ToString();
                dbOrderLine.ItemGroupId = sl.ItemGroupId;
                dbOrderLine.ItemGroupNumber = sl.ItemGroupNumber == null ? null : sl.ItemGroupNumber.ToString();
                dbOrderLine.ItemId = sl.ItemId;
                dbOrderLine.ItemSubGroupId = sl.ItemSubGroupId;
                dbOrderLine.ItemNumber = sl.ItemNumber;
                dbOrderLine.ItemSubgroupNumber = sl.ItemSubgroupNumber == null ? null : sl.ItemSubgroupNumber.ToString();
                dbOrderLine.ItemVariantId = sl.ItemVariantId;
                // Every line in the ticket is set back to Cooking on each call, including lines a
                // kitchen screen had already moved on.
                dbOrderLine.KitchenState = PosTicketOrderKitchenState.Cooking;
                dbOrderLine.Name = sl.ProductTitle;
                // Purchase price is not taken from the sale line and is always stored as zero.
                dbOrderLine.PurchasePrice = 0.0M;
                dbOrderLine.RelatedSaleLine = sl.HasRelatedSaleLine && sl.RelatedSaleLine != null ? (Guid?)sl.RelatedSaleLine.Guid : null;
                dbOrderLine.Remark = sl.Remark;
                dbOrderLine.SaleLineIndex = sl.SaleLineIndex;
                dbOrderLine.SendToKitchenScreen = sl.SendToKitchenScreen;
                dbOrderLine.Tags = sl.ItemTagIds != null && sl.ItemTagIds.Count > 0 ? sl.ItemTagIds.Serialize() : null;
                dbOrderLine.TicketDetails = sl.TicketDetails == null ? null : sl.TicketDetails.Serialize();
                dbOrderLine.TimeslotId = sl.TimeslotId;
                dbOrderLine.UnitType = sl.UnitType;
                dbOrderLine.VariantCode = sl.VariantCode;
                dbOrderLine.VariantDescription = sl.VariantDescription;
                dbOrderLine.VatGroupId = sl.VatId;
                dbOrderLine.VatGroupNumber = sl.VatGroupNumber.ToString();
                dbOrderLine.VatPercentage = sl.VatPerc;
                dbOrderLine.Price = sl.Price;

                // Kitchen devices are only ever added, never removed, so a line keeps devices from
                // earlier versions of the sale.
                if (sl.KitchenDeviceIds.Any())
                {
                    if (dbOrderLine.KitchenDevices == null)
                    {
                        dbOrderLine.KitchenDevices = new List<Lantetec.Domain.Data.Device>();
                    }

                    sl.KitchenDeviceIds.ForEach(id =>
                    {
                        if (!dbOrderLine.KitchenDevices.Any(d => d.Id == id))
                        {
                            // First requires each id to exist among the stored devices; the device
                            // list is loaded again for each id that is not linked yet.
                            dbOrderLine.KitchenDevices.Add(_deviceRepository.GetAll().First(d => d.Id == id));
                        }
                    });
                }

            }
            // Runs after all lines are merged, because the refund check reads the lines' updated
            // Refunded flags.
            dbOrder.State = GetOrderState(posTicket, dbOrder);
            dbOrder.Stopped = dbOrder.State == OrderState.Stopped;

            // A refund ticket's lines are merged into the existing ones, so lines absent from it
            // are left untouched.
            if (!isRefund)
            {
                // Sometimes users does things in different order. E.g. discount, full paid, and after that the remove line from sale.
                // Order lines that are no longer part of the sale are logically deleted.
                var saleLineGuids = posTicketSale.SaleLines.Select(s => s.Guid);
                // Lines are flagged, not removed, so they stay in the order's collection and are
                // saved with it.
                dbOrder.OrderLines
                    .Where(s => !saleLineGuids.Contains(s.Guid))
                    .ForEach(l => l.IsDeleted = true);
            }

            if (isNewOrder)
                return _orderRepository.Add(dbOrder);

            return _orderRepository.Update(dbOrder);
        }

        /// <summary>
        /// A refund only leads to an order when the original sale already has one; otherwise any
        /// ticket with a sale block does.
        /// </summary>
        public bool ShouldCreateOrder(PosTicket posTicket)
        {
            bool isSale = posTicket.GetFirstOfType<PosTicketSale>() != null;
            var refundTicket = posTicket.GetFirstOfType<PosTicketRefundInfo>();
            if (refundTicket != null)
            {
                return _orderRepository.GetByPosTicketGuid(refundTicket.Guid).Any();
            }
            return isSale;
        }

        public Order GetByGuid(Guid guid)
        {
            return _orderRepository.Get(guid);
        }

        public void UpdateKitchenScreenId(List<Guid> orderLineGuids, int kitchenScreenId)
        {
            _orderLineRepository.UpdateKitchenScreenId(orderLineGuids, kitchenScreenId);
        }

        public void UpdateKitchenState(Guid orderLineGuid, PosTicketOrderKitchenState state)
        {
            _orderLineRepository.UpdateKitchenState(orderLineGuid, state);
        }

        public void ClearKitchenStateChangedFlag(Guid guid)
        {
            _orderLineRepository.ClearKitchenStateChangedFlag(guid);
        }

        /// <summary>
        /// Each returned order holds only the lines that matched the query, not its full set.
        /// Orders appear in the order their first matching line is returned.
        /// </summary>
        public List<Order> GetNotFinishedByKitchenScreen(int kitchenScreenId)
        {
            var orders = new List<Order>();
            _orderLineRepository.GetNotFinishedByKitchenScreenId(kitchenScreenId).GroupBy(ol => ol.OrderId).ForEach(g =>
            {
                var order = _orderRepository.Get(g.Key);
                // Replaces the loaded order's lines with only this group's lines, e.g. an order
                // with lines A and B where only B is unfinished comes back with just B.
                order.OrderLines = g.ToList();
                orders.Add(order);
            });
            return orders;
        }

        /// <summary>
        /// Same grouping as GetNotFinishedByKitchenScreen, but over the unfinished lines of all
        /// kitchen screens.
        /// </summary>
        public List<Order> GetNotFinishedOnKitchenScreen()
        {
            var orders = new List<Order>();
            _orderLineRepository.GetNotFinishedOnKitchenScreen().GroupBy(ol => ol.OrderId).ForEach(g =>
            {
                var order = _orderRepository.Get(g.Key);
                order.OrderLines = g.ToList();
                orders.Add(order);
            });
            return orders;
        }

        /// <summary>
        /// Same grouping, selecting lines by their kitchen state.
        /// </summary>
        public List<Order> GetByKitchenState(PosTicketOrderKitchenState state)
        {
            var orders = new List<Order>();
            _orderLineRepository.GetByKitchenState(state).GroupBy(ol => ol.OrderId).ForEach(g =>
            {
                var order = _orderRepository.Get(g.Key);
                order.OrderLines = g.ToList();
                orders.Add(order);
            });
            return orders;
        }

        /// <summary>
        /// Same grouping, selecting lines whose kitchen state has changed;
        /// ClearKitchenStateChangedFlag resets that flag per line.
        /// </summary>
        public List<Order> GetChangedOnKitchenScreen()
        {
            var orders = new List<Order>();
            _orderLineRepository.GetChangedOnKitchenScreen().GroupBy(ol => ol.OrderId).ForEach(g =>
            {
                var order = _orderRepository.Get(g.Key);
                order.OrderLines = g.ToList();
                orders.Add(order);
            });
            return orders;
        }

        /// <summary>
        /// Needs a non-null order number and ticket guid. The number shown is the part after the
        /// last underscore, e.g. "A_B_17" gives "17", and a number with no underscore is shown
        /// whole since the index -1 plus one is 0.
        /// </summary>
        public KitchenOrderDto MapOrderToKitchenOrderDto(Order o)
        {
            return new KitchenOrderDto
            {
                OrderNumber = o.OrderNumber.Substring(o.OrderNumber.LastIndexOf('_') + 1),
                OrderState = o.State,
                SaleGuid = o.PosTicketGuid.Value,
                TableName = o.TableName,
                SaleData = o.OrderData,
                OrderId = o.OrderId,
                OrderLines = o.OrderLines.Select(ol => new KitchenOrderLineDto
                {
                    ItemDescription = ol.Name,
                    ItemGuid = ol.Guid,
                    LineGuid = ol.Guid, // the line a kitchen screen reports the state of
                    Qty = ol.Qty,
                    FormDataPerUnit = String.IsNullOrWhiteSpace(ol.FormDataPerUnit) 
                        ? new List<List<PosTicketFormData>>() 
                        : ol.FormDataPerUnit.Deserialize<List<List<PosTicketFormData>>>(),
                    State = ol.KitchenState
                }).ToList()
            };
        }

        /// <summary>
        /// Returns the serialized sale data of each order the repository reports as on hold.
        /// </summary>
        public List<string> GetOnHoldSales()
        {
            return _orderRepository.GetAllOnHold().Select(o => o.OrderData).ToList();
        }

        /// <summary>
        /// Grants a device the right to restore an order. A request from the device already holding
        /// it is granted again. Any exception is logged and reported as ReservationRequestFailed
        /// rather than thrown.
        /// </summary>
        public OrderReservationResult ReserveOrderForRestore(Guid guid, int deviceId)
        {
            try
            {
                _logService.Information<LocalOrderService>($"Try to reserve order {guid}");

                // The guid is passed to the repository's Get as the order's key.
                var order = _orderRepository.Get(guid);

                if (order == null)
                {
                    _logService.Information<LocalOrderService>($"Order with sale {guid} could not be reserved. Order not found.");
                    return new OrderReservationResult
                    {
                        ReservationStatus = PosTicketReservationEnum.GetFailed,
                    };
                }

                if (order.ReservationOnDeviceId != null)
                {
                    // Is order protected by reservation?
                    if ((int)order.ReservationOnDeviceId != deviceId)
                    {
                        _logService.Information<LocalOrderService>($"Order {guid} could not be reserved for device {deviceId}. Order is already reserved for {order.ReservationOnDeviceId}");
                        return new OrderReservationResult { ReservationStatus = PosTicketReservationEnum.AlreadyReserved };
                    }
                    else
                    {
                        // Order is already reserved for the same device which is asking for reservation: This is acceptable. (e.g. same clicking)
                    }
                }

                // Set the order as reserved
                order.ReservationOnDeviceId = deviceId;
                // Written back on every grant, including a repeat grant for the same device.
                _orderRepository.Update(order);
                _logService.Information<LocalOrderService>($"Order {guid} is reserved for device {deviceId}");

                // The granted result carries the stored sale data, so the device can rebuild the
                // sale from it.
                return new OrderReservationResult { ReservationStatus = PosTicketReservationEnum.ReservationGranted, Sale = order.OrderData };
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalOrderService>(ex, false, nameof(ReserveOrderForRestore), $"Failed to reserve order {guid} for device {deviceId}");

                return new OrderReservationResult { ReservationStatus = PosTicketReservationEnum.ReservationRequestFailed };

            }
        }

        #region Helpers

        /// <summary>
        /// Sums the VAT of each sale line detail priced at the line price minus the detail's
        /// absolute discount, e.g. price 12.10 at 21% with discounts 0 and 1.21 gives 2.10 + 1.89 =
        /// 3.99. Refunded or returned lines are negated.
        /// </summary>
        private decimal GetVatAmount(SaleLine saleLine)
        {
            var returnValue = saleLine.SaleLineDetails.Sum(d => GetUnitVat(saleLine.Price - Math.Abs(d.Discount), saleLine.VatPerc));

            if (saleLine.Refunded || saleLine.Returned)
                returnValue = -returnValue;

            return returnValue;
        }

        /// <summary>
        /// Extracts the VAT contained in a VAT-inclusive price and rounds to cents with halves away
        /// from zero, e.g. 121 at 21% gives 121 - 100 = 21.
        /// </summary>
        private decimal GetUnitVat(decimal price, decimal vatRate)
        {
            return Math.Round(price - price / (1 + vatRate / 100), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Checked in priority order: a fully refunded refund first, then a reservation, then
        /// finished, then open.
        /// </summary>
        OrderState GetOrderState(PosTicket posTicket, Order dbOrder)
        {
            var refundTicket = posTicket.GetFirstOfType<PosTicketRefundInfo>();

            //Refund with all refundable lines refunded -> refunded
            if (refundTicket != null && dbOrder.OrderLines.Where(s => s.AllowRefund).All(s => s.Refunded))
                return OrderState.Refunded;


            //Reservation -> stopped
            if (posTicket.TicketTypeEnum == TicketTypeEnum.FinishOrderWithoutPayment)
            {
                // Create also sets the order's Stopped flag from this state.
                return OrderState.Stopped;
            }
            else if (posTicket.IsFinished)
            {
                // A finished ticket that is neither a reservation nor a full refund counts as
                // paid, including one that leaves an open amount.
                return OrderState.Paid;
            }
            else if (!posTicket.IsFinished)
                return OrderState.Open;

            return OrderState.None;
        }

        #endregion
    }
}
