/*
 * Ticket settings of a sale item held as plain values: codes, memo texts, optional ids, a
 * reservation flag and an optional validity in minutes.
 */
namespace Alvono.SaleModel
{
    public class SaleItemTicketInfo
    {
        public string AttractionCode { get; set; }
        public int? BarcodeSymbologyId { get; set; }
        public int? CapacityItemId { get; set; }
        public string KioskMemo { get; set; }
        public string Memo { get; set; }
        public string PackageDepartingText { get; set; }
        public string PackagePluCode { get; set; }
        public bool ReservationNeeded { get; set; }
        public int? ValidTimeInMinutes { get; set; }
        public int? VmrGroupId { get; set; }
    }
}
