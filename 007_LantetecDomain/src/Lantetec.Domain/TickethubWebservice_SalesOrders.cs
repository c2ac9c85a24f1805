/*
 * Describes the ticketing service's sales-order data as plain settable objects. An order holds
 * lines and attributes, and each line holds barcodes, a product and a timeslot; the online order
 * service maps all of these into an OnlineOrder. A separate request shape carries line quantity
 * changes back, and a search-parameter object with optional filters sits alongside. No class here
 * validates or initializes its members, so nullable values and lists stay null unless the data
 * sets them.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain
{
	public class SalesOrderSearchParams
	{
        public SalesOrderSearchParams()
        {

        }

        /// <summary>
        /// Sets only SearchTerm; every filter stays null, the flags stay false and Limit stays 0.
        /// </summary>
        public SalesOrderSearchParams(string searchTerm) : this()
        {
            SearchTerm = searchTerm;
        }

        public int? AccountId { get; set; }
		public int? ResellerId { get; set; }
		public string OrderReference { get; set; }
		public string OrderBarcode { get; set; }
		public SalesOrderOrderStatus? OrderStatus { get; set; }
		public DateTime? OrderDateFrom { get; set; }
		
		public DateTime? OrderDateTo { get; set; }
		public DateTime? TravelDateFrom { get; set; }
		public DateTime? TravelDateTo { get; set; }
		public DateTime? TimeslotDateFrom { get; set; }
		public DateTime? TimeslotDateTo { get; set; }

		public string SearchTerm { get; set; }
		
		public int Limit { get; set; }

		public bool DoNotCombineTravelAndTimeslotDateRanges { get; set; }
		public bool IsManualActionNeeded { get; set; }
	}

	/// <summary>
	/// Order record as returned by the service. MapOrder copies most of its fields, and
	/// OrderStatus, AccountId, ResellerId, ResellerType and VoucherType also drive the selection
	/// and permission checks.
	/// </summary>
	public class SalesOrderSO
	{
		public SalesOrderInvoiceStatus InvoiceStatus { get; set; }
		public DateTime? CancelledDate { get; set; }
		public int? ReservationBookingId { get; set; }
		public string SearchField { get; set; }
		public decimal OpenAmount { get; set; }
		public DateTime? PaymentDate { get; set; }
		public string Attributes { get; set; }
		public long? BookedById { get; set; }
		public string BookedBy { get; set; }
		public string RoomNumber { get; set; }
		public TicketHubEntityTypes? TicketHubEntityType { get; set; }
		/// <summary>
		/// Nullable, and a missing reseller type matches none of ShopInShop, None or KAS in the
		/// selection checks.
		/// </summary>
		public ResellerTypes? ResellerType { get; set; }
		/// <summary>
		/// A null voucher type counts as not OnlineGroup in the selection checks, and together with
		/// a reseller id it makes the order fail as InvalidType.
		/// </summary>
		public VoucherTypes? VoucherType { get; set; }
		public string CancelledBy { get; set; }
		public int? CancelledById { get; set; }
		public string CancellationRemark { get; set; }
		public bool SpecialOffersApproved { get; set; }
		public double? StartTime { get; set; }
		public bool? ManualActionNeeded { get; set; }
		public int? ManualActionDoneBy { get; set; }
		public bool Cancelled { get; set; }
		public string Remark { get; set; }
		/// <summary>
		/// MapOrder calls ConvertAll on this list directly, so the list must be non-null for the
		/// order to map.
		/// </summary>
		public virtual List<SalesOrderAttributeSO> SalesOrderAttributes { get; set; }
		public decimal TotalPaidAmount { get; set; }
		public int SalesOrderId { get; set; }
		public int OrderNumber { get; set; }
		public string OrderBarcode { get; set; }
		public DateTime OrderDate { get; set; }
		public string OrderReference { get; set; }
		public SalesOrderOrderType OrderType { get; set; }
		/// <summary>
		/// Compared with the current company id to detect orders from another administration, which
		/// blocks selection of online group and KAS orders.
		/// </summary>
		public int AccountId { get; set; }
		/// <summary>
		/// Must be non-null for mapping, just like SalesOrderAttributes; any line with a TimeSlotId
		/// makes the order rebookable.
		/// </summary>
		public virtual List<SalesOrderLineSO> SalesOrderLines { get; set; }
		public string CustomerName { get; set; }
		public int? ResellerId { get; set; }
		public string CustomerEmail { get; set; }
		public string CustomerMobileNumber { get; set; }
		/// <summary>
		/// Closed blocks updating and confirming; Cancelled blocks selection and, through it, every
		/// other permission.
		/// </summary>
		public SalesOrderOrderStatus OrderStatus { get; set; }
		public int TotalItems { get; set; }
		public decimal TotalOrderAmount { get; set; }
		public decimal TotalOrderGrossAmount { get; set; }
		public decimal TotalVatAmount { get; set; }
		public decimal TotalDiscount { get; set; }
		public string CustomerAddress { get; set; }
		public string ResellerName { get; set; }
	}

	public class SalesOrderAttributeSO
	{
		public int SalesOrderId { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
		public string DisplayName { get; set; }
	}

	/// <summary>
	/// One order line. TimeSlotId decides rebookability; Qty, OrderLine and Attributes are sent
	/// back in quantity updates; UnitCommission or UnitAmount feeds the recomputed paid total.
	/// </summary>
	public class SalesOrderLineSO
	{
		public int? SalesInvoiceId { get; set; }
		public decimal? UnitCommission { get; set; }
		public int? PickupLocationId { get; set; }
		public string PickupLocationDescription { get; set; }
		public int? PackageId { get; set; }
		public string PackageDescription { get; set; }
		public SaleOrderLineInvoiceStatus InvoiceStatus { get; set; }
		public string PackageUniqueId { get; set; }
		public string PackageGroupUniqueId { get; set; }
		public string Attributes { get; set; }
		public string ExtraFields { get; set; }
		public DateTime? TravelDate { get; set; }
		/// <summary>
		/// Must be non-null for mapping, and only each entry's TicketBarcode1 is kept.
		/// </summary>
		public virtual List<TicketBarcodeSO> TicketBarcodes { get; set; }
		/// <summary>
		/// Dereferenced without a null check during mapping to read ValidTimeInMinutes and
		/// PrintTicketInfo.
		/// </summary>
		public virtual ProductSO Product { get; set; }
		public int? PackageGroupId { get; set; }
		public SaleOrderLineLineStatus LineStatus { get; set; }
		public decimal? UnitRetailPrice { get; set; }
		public decimal LineDiscount { get; set; }
		public int SalesOrderId { get; set; }
		public int OrderLine { get; set; }
		public int ProductId { get; set; }
		public int? TicketCategoryId { get; set; }
		public int? TimeSlotId { get; set; }
		public int? ItemSubId { get; set; }
		public string LineDescription { get; set; }
		public string LineSubDescription { get; set; }
		public string Remark { get; set; }
		public int Qty { get; set; }
		public decimal UnitAmount { get; set; }
		public decimal LineAmount { get; set; }
		public decimal UnitVat { get; set; }
		public decimal LineVat { get; set; }
		public decimal UnitDiscount { get; set; }
		public decimal VatPercentage { get; set; }
		public virtual TicketCategorySO TicketCategory { get; set; }
		/// <summary>
		/// May be null; mapping then leaves the start time null and treats the line as not an open
		/// ticket.
		/// </summary>
		public virtual TimeSlotSO Timeslot { get; set; }
	}

	/// <summary>
	/// Only TicketBarcode1 is read when orders are mapped; the other members are carried but not
	/// read there.
	/// </summary>
	public class TicketBarcodeSO
	{
		public string ExternalTicketId { get; set; }
		public DateTime? AlnoniaExportedDate { get; set; }
		public string AlnoniaOrderId { get; set; }
		public DateTime? Refunded { get; set; }
		public DateTime? Sold { get; set; }
		public DateTime? Distributed { get; set; }
		public DateTime? Assigned { get; set; }
		public DateTime? Imported { get; set; }
		public int? RefundedByTicketHubEntityId { get; set; }
		public int? SoldByTicketHubEntityId { get; set; }
		public int? DistributedToTicketHubEntityId { get; set; }
		public int? AssignedToTicketHubEntityId { get; set; }
		public int? TicketBarcodeImportBatchId { get; set; }
		public decimal? TicketPrice { get; set; }
		public TicketBarcodeStatus Status { get; set; }
		public DateTime? AlnoniaRefundedDate { get; set; }
		public int? BookingId { get; set; }
		public int? TimeslotId { get; set; }
		public bool IsCapacityBarcode { get; set; }
		public int? SalesOrderLineId { get; set; }
		public int? SalesOrderId { get; set; }
		public int? CategoryId { get; set; }
		public int ProductId { get; set; }
		public int? ResellerId { get; set; }
		public int AccountId { get; set; }
		public int AttractionId { get; set; }
		public string TicketBarcode1 { get; set; }
		public TicketBarcodeTypes TicketBarcodeType { get; set; }
		public int TicketBarcodeSourceId { get; set; }
		public int RecId { get; set; }
		public string AlnoniaRefundResponse { get; set; }
	}

	public class ProductSO
	{
		public int? ProductConfigurationId { get; set; }
		public ProductHandlingTypes ProductHandlingType { get; set; }
		public bool DoNotPrintTicket { get; set; }
		public bool PrintBarcode { get; set; }
		public List<string> ShowUnitIds { get; set; }
		public int? CapacityResourceId { get; set; }
		public string PrintTicketInfo { get; set; }
		public ProductStatus Status { get; set; }
		public int AccountId { get; set; }
		public bool IsCapacityProduct { get; set; }
		public int? TranslationId { get; set; }
		public string ProductName { get; set; }
		public int AttractionId { get; set; }
		public int ProductId { get; set; }
		public int? ValidTimeInMinutes { get; set; }
		public ProductDetailSO ProductDetail { get; set; }
	}

	public class ProductDetailSO
	{
		public int ProductDetailId { get; set; }
		public int AccountId { get; set; }
		public int ProductId { get; set; }
		public int? CutOffTime { get; set; }
	}

	public class TicketCategorySO
	{
		public int TicketCategoryId { get; set; }
		public string TicketCategoryGroupId { get; set; }
		public string CategoryCode { get; set; }
		public string DefaultDescription { get; set; }
		public int? Age { get; set; }
	}

	public class TimeSlotSO
	{
		public int TimeslotId { get; set; }
		public int CapacityResourceId { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime? PresenceTime { get; set; }
		public DateTime? ReturnTime { get; set; }
		public int TotalCapacity { get; set; }
		public int AvailableCapacity { get; set; }
		public TimeslotStatus AvailableStatus { get; set; }
		public int PackageTimeslotGroupId { get; set; }
		public int? PickupLocationsListId { get; set; }
		public bool IsForOpenTicket { get; set; }
	}

	/// <summary>
	/// Built by MapUpdate from an edited OnlineOrder, with one line per order line carrying its
	/// current quantity and attributes, keyed by the OrderLine number.
	/// </summary>
	public class SalesOrderUpdateLineQuantitiesRequest
	{
		public int SalesOrderId { get; set; }
		public List<SalesOrderUpdateLineQuantitiesRequestLine> Lines { get; set; }
		public decimal TotalPaidAmount { get; set; }
		public string UserName { get; set; }
		/// <summary>
		/// Null when no user is logged in.
		/// </summary>
		public int? ChangedById { get; set; }
	}

	public class SalesOrderUpdateLineQuantitiesRequestLine
	{
		public int OrderLine { get; set; }
		public int Qty { get; set; }
		public string Attributes { get; set; }
	}
}
