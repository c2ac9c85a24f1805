/*
 * Copies an online order onto a sale. Each order line becomes a ticket sale line and adds its
 * ticket barcodes to a single order-info record, which is attached to the sale at the end. VAT ids
 * are resolved from the repository's dated rates because the lines carry only a percentage.
 * Mapping runs synchronously and returns a completed task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PosTicket;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Lantetec.Domain.Ticketing
{
    // puts a Tickethub order on a sale (OrderService), and finds the VAT group of a rate that Tickethub sends as a percentage
    public class OnlineOrderConverter
    {
        private readonly IRepository<VatRate> _vatRateRepository;

        public OnlineOrderConverter(IRepository<VatRate> vatRateRepository)
        {
            _vatRateRepository = vatRateRepository;
        }

        // the VAT group whose rate in force at the date is the percentage
        public int? ResolveVatId(decimal percentage, DateTime date)
        {
            // Keeps rates that started on or before the date, takes the latest of them for each
            // VAT group, and returns the first group whose rate in force equals the percentage.
            // Example: a group at 6% that later moved to 9% matches 9 after the change and 6
            // before it. Returns null when no group matches.
            return _vatRateRepository.GetAll(r => r.StartDate <= date).GroupBy(r => r.VatGroupId)
                .Select(g => g.OrderByDescending(r => r.StartDate).First())
                .FirstOrDefault(r => r.Percentage == percentage)?.VatGroupId;
        }

        public Task MapToSale(OnlineOrder order, Sale sale)
        {
            var orderInfo = new PosTicketOrderInfo
            {
                OrderReference = order.OrderReference,
                OrderBarcode = order.OrderBarcode,
                OrderAmount = order.TotalOrderAmount,
                IsPrepayment = order.IsPrepayment,
                ResellerId = order.ResellerId?.ToString(),
                ResellerName = order.ResellerName
            };
            // Lines are appended to the sale's existing lines; nothing already on the sale is
            // removed.
            foreach (var line in order.OrderLines)
            {
                // An unmatched VAT percentage falls back to VAT id 0.
                sale.SaleLines.Add(new SaleLine
                {
                    ItemId = line.ItemId,
                    ItemNumber = line.ItemNumber.ToString(),
                    ItemType = ItemType.Ticket,
                    ProductTitle = line.LineDescription,
                    ItemDescription = line.LineDescription,
                    VariantCode = line.TicketCategoryId?.ToString(),
                    VariantDescription = line.LineSubDescription,
                    Qty = line.Qty,
                    Price = line.UnitAmount,
                    PurchasePrice = line.UnitCommission.HasValue ? line.UnitAmount - line.UnitCommission : null,
                    VatPerc = line.VatPercentage,
                    VatId = ResolveVatId(line.VatPercentage, order.OrderDate) ?? 0,
                    TicketDetails = new PosTicketTicketDetails
                    {
                        BookingId = order.ReservationBookingId,
                        TimeslotId = line.TimeSlotId,
                        Timeslot = line.TimeSlotStart,
                        IsOpenTicket = line.IsOpenTicket,
                        ValidTimeInMinutes = line.ValidTimeInMinutes,
                        UnitCommission = line.UnitCommission,
                        Memo = line.PrintTicketInfo,
                        Barcodes = line.TicketBarcodes.ToList()
                    }
                });
                // Each ticket barcode gets its own entry carrying its line's description, price
                // and timeslot, so the order info lists tickets rather than lines.
                orderInfo.Barcodes.AddRange(line.TicketBarcodes.Select(b => new PosTicketOrderInfo.BarcodeInfo
                {
                    Barcode = b,
                    ItemDescription = line.LineDescription,
                    VariantDescription = line.LineSubDescription,
                    Price = line.UnitAmount,
                    Timeslot = line.TimeSlotStart
                }));
            }
            // Assigned after the loop, this replaces any order info the sale already had.
            sale.PosTicketOrderInfo = orderInfo;
            return Task.CompletedTask;
        }
    }
}
