using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Ticketing
{
    /// <summary>An order placed online (a Tickethub sales order) that the till collects, confirms or rebooks.</summary>
    public class OnlineOrder
    {
        public long SalesOrderId { get; set; }
        public string OrderNumber { get; set; }
        public string OrderTitle { get; set; }
        public string OrderBarcode { get; set; }
        public string ResellerName { get; set; }
        public int? ReservationBookingId { get; set; }
        public bool CanSelect { get; set; }
        public bool CanConfirm { get; set; }
        public List<OnlineOrderLine> OrderLines { get; set; } = new List<OnlineOrderLine>();
    }

    public class OnlineOrderLine
    {
        public int OrderLine { get; set; }
        public long ItemId { get; set; }
        public long ItemNumber { get; set; }
        public string LineDescription { get; set; }
        public string LineSubDescription { get; set; }
        public int Qty { get; set; }
        public int? TimeSlotId { get; set; }
        public bool IsOpenTicket { get; set; }
        public DateTime? TimeSlotStart { get; set; }
    }

    /// <summary>Moves the tickets of an order line to another timeslot.</summary>
    public class OnlineOrderRebooking
    {
        public int BookingId { get; set; }
        public long ItemId { get; set; }
        public int Qty { get; set; }
        public string Description { get; set; }
        public int OldTimeslotId { get; set; }
        public DateTime OldTimeslotStart { get; set; }
        public int NewTimeslotId { get; set; }
        public DateTime NewTimeslotStart { get; set; }
    }

    /// <summary>A reseller whose offline orders the till sells.</summary>
    public class ResellerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CompanyCode { get; set; }
        public bool IsOffline { get; set; }
    }
}
