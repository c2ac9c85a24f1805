/*
 * Declares asynchronous capacity operations: list timeslots for an item within a date range,
 * reserve, confirm and cancel capacity for a sale, and fetch barcode ranges by attraction codes.
 */
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    public interface ICapacityService
    {
        Task<IList<SaleTimeslot>> GetTimeslots(DateTime from, DateTime to, long itemNumber);
        Task<CapacityReservationResponse> Reserve(Sale sale);
        Task<bool> Confirm(Sale sale);
        Task<bool> Cancel(Sale sale);
        /// <summary>
        /// Refund takes a reservation id rather than a sale.
        /// </summary>
        Task<bool> Refund(int reservationId);

        Task<IReadOnlyList<TicketBarcodeRange>> GetBarcodeRanges(IReadOnlyList<int> attractionCodes);
    }
}
