/*
 * Plain data carriers for an online sales order, its lines, its attributes and a timeslot
 * rebooking. A static helper classifies a raw sales order by its voucher type, reseller type and
 * reseller name. The order and line classes start with empty lists, so they can be enumerated or
 * added to without null checks. The helper reads only fields of the order it is given and keeps no
 * state.
 */
using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Ticketing
{
    // a Tickethub sales order as TickethubOnlineOrderService maps it from SalesOrderSO
    public class OnlineOrder
    {
        public int SalesOrderId { get; set; }
        public int CompanyId { get; set; }
        public int OrderNumber { get; set; }
        public string OrderReference { get; set; }
        public string OrderBarcode { get; set; }
        public DateTime OrderDate { get; set; }
        public SalesOrderOrderStatus OrderStatus { get; set; }
        public SalesOrderInvoiceStatus InvoiceStatus { get; set; }
        public bool Cancelled { get; set; }
        public DateTime? CancelledDate { get; set; }
        public string CustomerName { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerEmail { get; set; }
        public string CustomerMobileNumber { get; set; }
        public string Remark { get; set; }
        public int? ResellerId { get; set; }
        public string ResellerName { get; set; }
        /// <summary>
        /// Copied by MapToSale into every line's ticket details as the booking id.
        /// </summary>
        public int? ReservationBookingId { get; set; }
        public bool IsPrepayment { get; set; }
        public decimal OpenAmount { get; set; }
        public decimal TotalDiscount { get; set; }
        public int TotalItems { get; set; }
        public decimal TotalOrderAmount { get; set; }
        public decimal TotalPaidAmount { get; set; }
        public decimal TotalVatAmount { get; set; }
        public string Attributes { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// MapToSale enumerates this list directly, so it must not be set to null.
        /// </summary>
        public List<OnlineOrderLine> OrderLines { get; set; } = new List<OnlineOrderLine>();
        public List<OnlineOrderAttribute> SalesOrderAttributes { get; set; } = new List<OnlineOrderAttribute>();
        public bool CanUpdate { get; set; }
        public bool CanRebook { get; set; }
        public bool CanConfirm { get; set; }
        public bool CanSelect { get; set; }
        public string CannotSelectReason { get; set; }
        public string OrderTitle { get; set; } // set by SelectOnlineOrderViewModel
    }

    public class OnlineOrderLine
    {
        public int SalesOrderId { get; set; }
        public int OrderLine { get; set; }
        public int ItemId { get; set; }
        public int ItemNumber { get; set; }
        public string LineDescription { get; set; }
        public string LineSubDescription { get; set; }
        public SaleOrderLineLineStatus LineStatus { get; set; }
        public SaleOrderLineInvoiceStatus InvoiceStatus { get; set; }
        public int Qty { get; set; }
        public decimal UnitAmount { get; set; }
        /// <summary>
        /// When set, MapToSale takes the purchase price as UnitAmount minus this value; for
        /// example, 20.00 with 3.50 commission gives 16.50. When null, the purchase price stays
        /// null.
        /// </summary>
        public decimal? UnitCommission { get; set; }
        public decimal UnitDiscount { get; set; }
        public decimal UnitVat { get; set; }
        public decimal LineAmount { get; set; }
        public decimal LineDiscount { get; set; }
        public decimal LineVat { get; set; }
        /// <summary>
        /// MapToSale looks for the VAT group whose rate in force at the order date equals this
        /// exact value. A percentage with no match gives VAT id 0.
        /// </summary>
        public decimal VatPercentage { get; set; }
        /// <summary>
        /// Becomes the sale line's variant code as text, or null.
        /// </summary>
        public int? TicketCategoryId { get; set; }
        public int? TimeSlotId { get; set; }
        public DateTime? TimeSlotStart { get; set; }
        public bool IsOpenTicket { get; set; }
        public int? ValidTimeInMinutes { get; set; }
        /// <summary>
        /// MapToSale copies these into both the sale line and the order's barcode list, so the list
        /// must not be null.
        /// </summary>
        public List<string> TicketBarcodes { get; set; } = new List<string>();
        public int? PackageId { get; set; }
        public string PackageDescription { get; set; }
        public string PackageUniqueId { get; set; }
        public int? PickupLocationId { get; set; }
        public string PickupLocationDescription { get; set; }
        public int? SalesInvoiceId { get; set; }
        public string Remark { get; set; }
        public string Attributes { get; set; }
        public string ExtraFields { get; set; }
        public string PrintTicketInfo { get; set; }
    }

    public class OnlineOrderAttribute
    {
        public int SalesOrderId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string DisplayName { get; set; }
    }

    // a line's move from one timeslot to another (OnlineOrderDetailViewModel fills it, TickethubOnlineOrderService.Rebook sends it)
    public class OnlineOrderRebooking
    {
        public int BookingId { get; set; }
        public long ItemId { get; set; }
        public int Qty { get; set; }
        public string Description { get; set; }
        public int OldTimeslotId { get; set; }
        public DateTime OldTimeslotStart { get; set; }
        public int? NewTimeslotId { get; set; }
        public DateTime NewTimeslotStart { get; set; }
    }

    // what kind of order a Tickethub sales order is, read from its reseller and voucher
    public static class OnlineOrderHelper
    {
        /// <summary>
        /// An order is paid in full when its voucher type is one of the two fully-paid kinds. With
        /// no voucher type at all, an open amount of exactly zero also counts: open amount 0 gives
        /// true, and 0.01 gives false.
        /// </summary>
        public static bool IsFullyPaidOrder(SalesOrderSO order)
            => order.VoucherType == VoucherTypes.OnlineFullyPaid || order.VoucherType == VoucherTypes.PaperFullyPaid
               || (order.VoucherType == null && order.OpenAmount == 0);

        public static bool IsKasOrder(SalesOrderSO order) => order.ResellerType == ResellerTypes.KAS;

        public static bool IsOnlineGroupOrder(SalesOrderSO order) => order.VoucherType == VoucherTypes.OnlineGroup;

        public static bool IsViatorOrder(SalesOrderSO order) => IsFromReseller(order, "Viator");

        public static bool IsGetYourGuideOrder(SalesOrderSO order) => IsFromReseller(order, "GetYourGuide");

        /// <summary>
        /// Spaces are removed from the reseller name and case is ignored, so "Foo Bar Ltd" contains
        /// "foobar". A null name makes the comparison null &gt;= 0, which is false.
        /// </summary>
        private static bool IsFromReseller(SalesOrderSO order, string name)
            => order.ResellerName?.Replace(" ", "").IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
