/*
 * Builds a refund ticket from a finished sale. A new refund-flagged Sale takes the original's
 * device order number, remark and card. It gets negated copies of each non-zero line and a Refund
 * record that points back at the original transaction. It also takes a copy of the original's
 * customer, its reservation and its price line. RefundSaleLine does the sign flip for each line.
 */
using System;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class RefundService
    {
        public static Sale StartRefund(Sale originalSale, int ticketNumber, int userId = 0, string userName = null, 
            long userNumber = 0, int shiftId = 0, int locationId = 0, long locationNumber = 0, int deviceId = 0, long deviceNumber = 0)
        {

            var refundTicket = new Sale(ticketNumber, userId, userName, shiftId, locationId, deviceId, locationNumber, userNumber, isRefund:true)
            {
                DeviceOrderNumber = originalSale.DeviceOrderNumber,
                DeviceNumber = deviceNumber,
                Remark = originalSale.Remark,
                Card = originalSale.Card
            };

            // Lines with zero quantity are dropped, and each kept line is copied and negated, so a
            // line of 3 becomes -3 on the refund.
            refundTicket.SaleLines = new System.Collections.ObjectModel.ObservableCollection<SaleLine>(originalSale.SaleLines.Where(l => l.Qty != 0).Select(RefundSaleLine));

            refundTicket.Refund = new Refund()
            {
                DeviceId = originalSale.DeviceId,
                Guid = originalSale.Guid,
                LocationId = originalSale.LocationId,
                TicketNumber = originalSale.TicketNumber,
                TransacionDate = originalSale.Created,
                TransacionDateUtc = originalSale.CreatedUTC,
                UserId = originalSale.UserId,
                LocationNumber = originalSale.LocationNumber,
                DeviceNumber = originalSale.DeviceNumber
            };
            refundTicket.Customer = originalSale.Customer?.Copy();
            refundTicket.ReservationId = originalSale.ReservationId;
            refundTicket.PriceLineId = originalSale.PriceLineId;
            return refundTicket;
        }

        private static SaleLine RefundSaleLine(SaleLine saleLine)
        {
            var refunSaleLine = saleLine.Copy();
            refunSaleLine.Qty = -saleLine.Qty;
            // Unit discounts in every detail are negated as well, so a 0.50 unit discount becomes
            // -0.50, matching the sign of the negated quantity.
            refunSaleLine.SaleLineDetails.ForEach(s => { s.SaleLineDiscounts.ForEach(d=> d.UnitDiscount = - d.UnitDiscount); });
            refunSaleLine.Refunded = true;
            return refunSaleLine;
        }

        
    }
}
