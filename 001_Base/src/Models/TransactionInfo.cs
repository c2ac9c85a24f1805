/*
 * Carries the identifying details of a sale transaction: user, ticket number, location, device,
 * Guid, and local and UTC times. FromSale builds it from a Sale.
 */
using System;

namespace Alvono.SaleModel
{
    public class TransactionInfo
    {
        public int UserId;

        public int TicketNumber { get; set; }
        public int LocationId { get; set; }
        public long LocationNumber { get; set; }
        public int DeviceId { get; set; }
        public long DeviceNumber { get; set; }
        public Guid Guid { get; set; }
        public DateTime TransacionDate { get; set; }
        public DateTime TransacionDateUtc { get; set; }

        /// <summary>
        /// Copies the fields one to one; TransacionDate takes the sale's Created value and
        /// TransacionDateUtc takes CreatedUTC. A null sale throws NullReferenceException.
        /// </summary>
        public static TransactionInfo FromSale(Sale sale)
        {
            return new TransactionInfo
            {
                DeviceId = sale.DeviceId,
                Guid = sale.Guid,
                LocationId = sale.LocationId,
                LocationNumber = sale.LocationNumber,
                TicketNumber = sale.TicketNumber,
                TransacionDate = sale.Created,
                TransacionDateUtc = sale.CreatedUTC,
                UserId = sale.UserId,
                DeviceNumber = sale.DeviceNumber
            };
        }
    }
}
