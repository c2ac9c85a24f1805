/*
 * Talks to a remote ticket-capacity web API for a sale. It lists a product's timeslots over a date
 * range and reserves capacity by grouping the sale's ticket lines into booking requests. It also
 * confirms a booking, copying the returned barcodes back onto the ticket lines, and refunds or
 * cancels bookings. Reserve stores the returned booking id on the sale, and Confirm and Cancel
 * read it back from sale.ReservationId, so a successful Reserve must come first. Each public
 * method catches exceptions, logs them and returns null, false or a failure response instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Ticketing
{
    public class TickethubCapacityService : ICapacityService
    {
        protected readonly ILogService _logService;
        protected readonly TickethubWebservice _tickethubWebservice;

        public TickethubCapacityService(ILogService logService, TickethubWebservice tickethubWebservice)
        {
            _tickethubWebservice = tickethubWebservice;
            _logService = logService;
        }

        /// <summary>
        /// Only the date parts of from and to reach the query, so any time of day is dropped. Null
        /// is returned both when the API answers null and when the call throws, while an empty list
        /// means the API answered with no slots.
        /// </summary>
        public async Task<IList<SaleTimeslot>> GetTimeslots(DateTime from, DateTime to, long itemNumber)
        {
            // Declared before the try so the catch can log whatever URL had been built when the
            // failure happened.
            var url = string.Empty;
            try
            {
                url = $"/timeslot?productId={itemNumber}&from={FormatDate(@from)}&to={FormatDate(to)}";
                var timeslots = await _tickethubWebservice.GetWithAuthentification<IList<TimeslotDto>>(url);
                if (timeslots == null)
                    return null;

                _logService.Information(this, $"API returned {timeslots?.Count} timeslots, url: {url}");
                return timeslots.Select(MapTimeslot).ToList();
            }
            catch (Exception e)
            {
                _logService.Exception(this, e, method: nameof(GetTimeslots), message: $"url: {url}");
            }
            return null;
        }

        /// <summary>
        /// Reports success with id 0, without calling the API, when no line of the sale needs a
        /// reservation. A sale that already has a ReservationId has that booking edited rather than
        /// a new one created. Success needs every returned ReservationInfo to be Reserved; LINQ's
        /// All also treats an empty list as all reserved.
        /// </summary>
        public async Task<CapacityReservationResponse> Reserve(Sale sale)
        {
            try
            {
                var bookings = MapSaleLines(sale);
                if (!bookings.Any())
                {
                    return CapacityReservationResponse.Success(0);
                }

                // -1 in the log means the sale has no booking yet, so a new one will be created.
                _logService.Information(this, $"Current booking id {sale.ReservationId ?? -1}");
                var reservationResult = sale.ReservationId.HasValue
                    ? await _tickethubWebservice.PostWithAuthentification<List<BookingRequest>, BookingResponse>(
                        $"/reservation/editbooking?bookingId={sale.ReservationId}", bookings)
                    : await _tickethubWebservice.PostWithAuthentification<List<BookingRequest>, BookingResponse>(
                        "/reservation/createbooking", bookings);

                if (reservationResult != null)
                {
                    // Check if all bookings are reserved
                    if (reservationResult.ReservationsInfos.All(ri => ri.Status == ReservationInfoStatus.Reserved))
                    {
                        // Writes the id onto the sale before returning, because Confirm and Cancel
                        // read it from sale.ReservationId.
                        SetBookingId(sale, reservationResult.BookingId);
                        _logService.Information(this, $"Reserved capacity with bookingId {reservationResult.BookingId}");
                        return CapacityReservationResponse.Success(reservationResult.BookingId);
                    }
                }
                return CapacityReservationResponse.Failure();
            }
            catch (Exception e)
            {
                _logService.Exception(this, e);
            }
            return CapacityReservationResponse.Failure();
        }

        /// <summary>
        /// Uses the booking id stored on the sale by Reserve. Only a Succeed status counts as
        /// confirmed, and barcodes are copied onto the sale only in that case; a null result is
        /// logged as "NULL".
        /// </summary>
        public async Task<bool> Confirm(Sale sale)
        {
            try
            {
                var result = await _tickethubWebservice.GetWithAuthentification<ConfirmationResult>(
                    $"/reservation/confirmbooking?bookingId={sale.ReservationId}");
                _logService.Information(this, $"Confirm booking {sale.ReservationId} returned {result?.ConfirmationResultStatus.ToString() ?? "NULL"}");
                var success = result != null && result.ConfirmationResultStatus == ConfirmationResultStatus.Succeed;
                if (success)
                {
                    // Assign barcodes to ticket lines
                    AssignBarcodesToTicket(result, sale);
                }
                return success;
            }
            catch (Exception e)
            {
                _logService.Exception(this, e, message: $"booking: {sale.ReservationId}");
            }
            return false;
        }

        /// <summary>
        /// Takes the booking id directly rather than a sale, and returns the webservice's own
        /// boolean, or false if the call throws.
        /// </summary>
        public async Task<bool> Refund(int reservationId)
        {
            try
            {
                var result = await _tickethubWebservice.GetWithAuthentification($"/reservation/refund?bookingId={reservationId}");
                _logService.Information(this, $"Refund booking {reservationId} returned {result}");
                return result;
            }
            catch (Exception e)
            {
                _logService.Exception(this, e, message: $"booking: {reservationId}");
            }
            return false;
        }

        /// <summary>
        /// Each non-blank barcode goes to the first ticket line with the same timeslot id and a
        /// VariantCode equal to the ticket category id as text. That line must also still have
        /// fewer barcodes than its Qty. For example, with one matching line of Qty 2 and three
        /// barcodes, the first two are added and the third finds no line, so it is logged as a
        /// warning and dropped.
        /// </summary>
        private void AssignBarcodesToTicket(ConfirmationResult result, Sale sale)
        {
            var saleLines = sale.SaleLines.Where(sl => sl.TicketDetails != null).ToList();
            foreach (var line in result.Lines)
            {
                foreach (var ticketBarcode in line.TicketBarcodes)
                {
                    if (string.IsNullOrWhiteSpace(ticketBarcode.Barcode))
                    {
                        continue;
                    }

                    var saleLine = saleLines.FirstOrDefault(l => l.TicketDetails.TimeslotId == line.TimeSlotId && l.VariantCode == ticketBarcode.TicketCategoryId.ToString() && l.TicketDetails.Barcodes.Count < l.Qty);
                    if (saleLine == null)
                    {
                        _logService.Warning(this, $"No valid line found for ticketBarcode {ticketBarcode.Barcode}, timeslotId {line.TimeSlotId}, ticketCategory {ticketBarcode.TicketCategoryId}, bookingId {result.BookingId}");
                        continue;
                    }
                    saleLine.TicketDetails.Barcodes.Add(ticketBarcode.Barcode);
                }
            }
        }

        /// <summary>
        /// Ticket lines without TicketDetails are skipped; all others get the same booking id as
        /// the sale.
        /// </summary>
        private void SetBookingId(Sale sale, int? bookingId)
        {
            sale.ReservationId = bookingId;
            foreach (var line in sale.SaleLines.Where(sl => sl.TicketDetails != null).ToList())
            {
                line.TicketDetails.BookingId = bookingId;
            }
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd");
        }

        private SaleTimeslot MapTimeslot(TimeslotDto timeslot)
        {
            return new SaleTimeslot
            {
                TimeslotId = timeslot.TimeslotId,
                IsForWholeDay = timeslot.IsForOpenTicket,
                Start = timeslot.StartTime,
                TotalCapacity = timeslot.TotalCapacity,
                AvailableCapacity = timeslot.AvailableCapacity,
                PackageTimeSlotGroupId = timeslot.PackageTimeSlotGroupId
            };
        }

        /// <summary>
        /// Builds one BookingRequest per timeslot, and within it one line per ticket category,
        /// summing quantities at both levels. For example, lines (timeslot 5, category 1, qty 2),
        /// (timeslot 5, category 2, qty 1) and (timeslot 5, category 1, qty 3) give one booking for
        /// timeslot 5 with quantity 6, holding category 1 with quantity 5 and category 2 with
        /// quantity 1.
        /// </summary>
        private List<BookingRequest> MapSaleLines(Sale sale)
        {
            var bookings = new List<BookingRequest>();
            foreach (var saleLine in sale.SaleLines)
            {
                // Skips lines that are not tickets, have no ticket details, do not need a
                // reservation, or whose VariantCode is not an integer category id.
                if (saleLine.ItemType != VeltaZa.Common.Models.VeltaZa.Enums.ItemType.Ticket ||
                    saleLine.TicketDetails == null ||
                    saleLine.TicketDetails.ReservationNeeded == false ||
                    !int.TryParse(saleLine.VariantCode, out var ticketCategory))
                {
                    continue;
                }

                // Search or create booking
                var booking = bookings.FirstOrDefault(r => r.TimeslotId == saleLine.TicketDetails.TimeslotId);
                // A line with no timeslot id never equals an existing booking's int TimeslotId, so
                // each such line starts its own booking with timeslot 0.
                if (booking == null)
                {
                    // ProductId comes from the first line of the timeslot group; int.Parse throws
                    // on a non-numeric ItemNumber, which Reserve turns into a failure.
                    booking = new BookingRequest
                    {
                        ProductId = int.Parse(saleLine.ItemNumber),
                        TimeslotId = saleLine.TicketDetails.TimeslotId ?? 0,
                        Lines = new List<BookingRequestLine>()
                    };
                    bookings.Add(booking);
                }

                // Adjust total booking quantity
                booking.Quantity += (int)saleLine.Qty;

                // Search or create ticket category line
                var ticketCategoryLine = booking.Lines.FirstOrDefault(l => l.TicketCategoryId == ticketCategory);
                if (ticketCategoryLine == null)
                {
                    ticketCategoryLine = new BookingRequestLine
                    {
                        ProductId = int.Parse(saleLine.ItemNumber),
                        TicketCategoryId = ticketCategory
                    };
                    booking.Lines.Add(ticketCategoryLine);
                }
                ticketCategoryLine.Quantity += (int)saleLine.Qty;
            }
            return bookings;
        }

        /// <summary>
        /// An empty input list returns an empty result without calling the API. Null is returned
        /// when the API answers null or the call throws.
        /// </summary>
        public async Task<IReadOnlyList<TicketBarcodeRange>> GetBarcodeRanges(IReadOnlyList<int> attractionCodes)
        {
            try
            {
                if (!attractionCodes.Any())
                {
                    return new List<TicketBarcodeRange>();
                }

                // Duplicates are removed so each attraction code is requested once.
                attractionCodes = attractionCodes.Distinct().ToList();

                _logService.Information(this, $"Requesting barcode ranges for {attractionCodes.Count} codes");
                var result = await _tickethubWebservice.PostWithAuthentification<List<int>, List<TicketBarcodeDistributionRangeSO>>(
                    "/ticketBarcode/GetTicketBarcodeRanges", attractionCodes.ToList());

                if (result == null)
                    return null;

                return result.Select(t => new TicketBarcodeRange()
                {
                    AttractionCode = t.AttractionCode,
                    Start = t.Start,
                    End = t.End
                }).ToList();
            }
            catch (Exception e)
            {
                _logService.Exception(this, e);
            }
            return null;
        }

        /// <summary>
        /// When the sale has no ReservationId, .Value throws InvalidOperationException, which is
        /// logged and reported as false. The request is sent with an empty reason.
        /// </summary>
        public async Task<bool> Cancel(Sale sale)
        {
            try
            {
                var result = await _tickethubWebservice.PostWithAuthentification("/reservation/cancelBooking", new CancelBookingRequest(sale.ReservationId.Value));
                _logService.Information(this, $"Cancel booking {sale.ReservationId} returned {result}");
                return result;
            }
            catch (Exception e)
            {
                _logService.Exception(this, e, message: $"booking: {sale.ReservationId}");
            }
            return false;
        }
    }

    /// <summary>
    /// Body posted to cancel a booking; a null reason is stored as an empty string, so Reason
    /// always holds a string.
    /// </summary>
    internal class CancelBookingRequest
    {
        public int BookingId { get; set; }

        public string Reason { get; set; }

        public CancelBookingRequest(int bookingId, string reason = null)
        {
            BookingId = bookingId;
            Reason = reason ?? string.Empty;
        }
    }

    /// <summary>
    /// One barcode range per attraction code, copied field by field into TicketBarcodeRange by
    /// GetBarcodeRanges.
    /// </summary>
    internal class TicketBarcodeDistributionRangeSO
    {
        public long Start { get; set; }
        public long End { get; set; }
        public int AttractionCode { get; set; }
    }

    /// <summary>
    /// Timeslot as returned by the API; MapTimeslot copies only some fields, mapping
    /// IsForOpenTicket to IsForWholeDay.
    /// </summary>
    internal class TimeslotDto
    {
        public int TimeslotId { get; set; }
        public int PackageTimeSlotGroupId { get; set; }
        public int CapacityResourceId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime PresenceTime { get; set; }
        public DateTime ReturnTime { get; set; }
        public int TotalCapacity { get; set; }
        public TimeslotStatus AvailableStatus { get; set; }
        public int AvailableCapacity { get; set; }
        public bool IsForOpenTicket { get; set; }
        public int CapacityProviderId { get; set; }
        public string CapacityProviderName { get; set; }
        public int? ReservedAndPendingCapacitiesCount { get; set; }
    }

    /// <summary>
    /// Request for one timeslot; MapSaleLines keeps Quantity equal to the sum of its Lines'
    /// quantities.
    /// </summary>
    internal class BookingRequest
    {
        public int ProductId { get; set; }
        public int TimeslotId { get; set; }
        public int Quantity { get; set; }
        public List<BookingRequestLine> Lines { get; set; } = new List<BookingRequestLine>();
    }

    internal class BookingRequestLine
    {
        public int TicketCategoryId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Reply to create or edit booking; Reserve accepts it only when every entry in
    /// ReservationsInfos is Reserved.
    /// </summary>
    internal class BookingResponse
    {
        public int BookingId { get; set; }
        public int ProductId { get; set; }
        public int Quantity { get; set; }
        public List<ReservationInfo> ReservationsInfos { get; set; } = new List<ReservationInfo>();
    }
}
