/*
 * Plain data holder for the text fields of one Boca ticket, with every field optional, including
 * the template name and image path.
 */
namespace Lantetec.Domain.PosDevices
{
    public class BocaPrintTicket
    {
        public string BocaTemplate { get; set; }
        public string ProductDescription { get; set; }
        public string ProductDescription2 { get; set; }
        public string Price { get; set; }
        public string Barcode { get; set; }
        public string ValidTill { get; set; }
        public string PickupLocation { get; set; }
        public string InfoText { get; set; }
        public string OrderInfo { get; set; }
        public string CashierInfo { get; set; }
        public string ImagePath { get; set; }
        public string ItemNumber { get; set; }
        /// <summary>
        /// Nullable, so a ticket can leave the barcode symbology unset.
        /// </summary>
        public int? BarcodeSymbologyId { get; set; }
    }
}
