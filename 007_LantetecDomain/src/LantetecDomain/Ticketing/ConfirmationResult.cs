/*
 * Data shapes for a booking confirmation outcome. ConfirmationResult carries a booking id, a
 * message, a status and two lists of ReservationInfo. Each ReservationInfo holds its status, an
 * optional time slot and product, a quantity and its ticket barcodes.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Ticketing
{
    public class ReservationInfo
    {
        public ReservationInfoStatus Status { get; set; }
        public int? TimeSlotId { get; set; }
        public int Quantity { get; set; }
        public int? ProductId { get; set; }

        public class TicketBarcode
        {
            public string Barcode { get; set; }
            public int TicketCategoryId { get; set; }
        }

        public List<TicketBarcode> TicketBarcodes { get; set; }

        /// <summary>
        /// Starts TicketBarcodes as an empty list so barcodes can be added without a null check,
        /// though the setter can still replace it.
        /// </summary>
        public ReservationInfo()
        {
            this.TicketBarcodes = new List<TicketBarcode>();
        }

        /// <summary>
        /// A null TimeSlotId prints as nothing, so quantity 2 with no slot gives the status
        /// followed by ":x2".
        /// </summary>
        public override string ToString()
        {
            return $"{this.Status}:{TimeSlotId}x{Quantity}";
        }
    }

    class ConfirmationResult
    {
        public List<ReservationInfo> ReservationRetryResults { get; set; }
        public List<ReservationInfo> Lines { get; set; }
        public int BookingId { get; set; }
        public string Message { get; set; }
        public ConfirmationResultStatus ConfirmationResultStatus { get; set; }
    }
}
