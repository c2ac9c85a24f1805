/*
 * Carries one item's descriptive and handling settings as a settable object with no behaviour.
 * Nullable ids such as CapacityItemId and VmrGroupId stay null when absent, and ItemId and
 * ItemNumber are separate members.
 */
namespace Lantetec.Domain.Ticketing
{
    public class ResellerItem
    {
        #region Properties
        public long ItemId { get; set; }
		public long ItemNumber { get; set; }
		public string AttractionCode { get; set; }
		public string Description { get; set; }
		public int VatId { get; set; }
		public decimal VatPercentage { get; set; }
		public bool ReservationNeeded { get; set; }
		public int? CapacityItemId { get; set; }
		public int ValidationType { get; set; }
		public int? ValidTimeInMinutes { get; set; }
		public int? BarcodeUseType { get; set; }
		public string KioskMemo { get; set; }
		public bool DoNotPrintTicket { get; set; }
		public int? VmrGroupId { get; set; }
		public int? ItemConfigurationId { get; set; }
        #endregion
    }

}
