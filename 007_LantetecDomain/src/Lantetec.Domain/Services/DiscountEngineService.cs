/*
 * Connects a Sale to the external discount Processor. ApplyDiscounts gathers the configured
 * promotions plus the sale's manual discounts and builds a trimmed copy of the sale that holds
 * only the lines the engine can price. It runs Processor.Process on that copy and writes the
 * resulting line details back onto the matching original lines by SaleLineIndex. The other methods
 * prepare input for that step, such as manual line or ticket discounts and barcode triggers, or
 * answer questions against a list of promotions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alvono.Base.Extensions;
using Alvono.Base.Utils;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core;

namespace Lantetec.Domain.Services
{
    public static class DiscountEngineService
    {
        public static void ApplyDiscounts(Sale sale, IList<SalePromotion> promotions, SaleDiscountSettings settings)
        {
            if (!sale.SaleLines.Any())
            {
                return;
            }

            var watch = StopWatchHelper.CreateAndStart();
            // A null promotions list counts as empty; with no promotions and no manual discounts,
            // the sale is left untouched.
            var toApply = (promotions ?? new List<SalePromotion>()).Concat(sale.ManualDiscounts.GetAll());
            var prms = toApply.ToArray();
            if (!prms.Any())
            {
                return;
            }

            if (sale.ManualDiscounts.Any())
            {
                sale.SaleLines.ForEach(l =>
                {
                    // Returned lines lose their manual discount and every line discount already
                    // stored on their details. They are left out of the copy, so they would
                    // otherwise keep stale discounts.
                    if (l.Returned)
                    {
                        sale.ManualDiscounts.RemoveOf(l);
                        l.SaleLineDetails.ForEach(d => d.SaleLineDiscounts.Clear());
                    }
                });
            }

            // The copy carries the identifying fields, triggers, card, customer and filtered
            // lines; the original sale changes only through ApplyDiscountsToSale.
            Sale toProc = new Sale(sale.TicketNumber, sale.UserId, sale.UserName, sale.ShiftId, sale.LocationId,
                sale.DeviceId, sale.LocationNumber, sale.UserNumber, sale.Guid, true)
            {
                DeviceOrderNumber = sale.DeviceOrderNumber,
                PriceLineId = sale.PriceLineId,
                Triggers = new ObservableCollection<SaleTrigger>(sale.Triggers.ToList()),  
                Card = sale.Card,
                SaleLines = new ObservableCollection<SaleLine>(
                    // Do not send decimals because discount engine cannot handle them..
                    sale.SaleLines.Where(ValidateLine)),
                Customer = sale.Customer
            };
            
            StopWatchHelper.LogAndRestart(watch, "ApplyDiscounts setup");
            
            // Null settings fall back to SaleDiscountSettings.Default, and the current local time
            // is passed as the evaluation time.
            var result = Processor.Process(toProc, settings ?? SaleDiscountSettings.Default, DateTime.Now, prms);
            
            StopWatchHelper.LogAndRestart(watch, "ApplyDiscounts process");

            ApplyDiscountsToSale(result.Sale, sale);
            
            StopWatchHelper.LogAndRestart(watch, "ApplyDiscounts apply");
        }

        /// <summary>
        /// Excludes returned, refunded and fractional-quantity lines; for example, Qty 1.5 fails
        /// while Qty 2 passes.
        /// </summary>
        private static bool ValidateLine(SaleLine line)
        {
            return !line.Returned && !line.Refunded && !HasDecimal(line.Qty);
        }

        private static void ApplyDiscountsToSale(Sale discountSale, Sale sale)
        {
            // Only lines present in the processed copy are visited, so filtered-out lines keep
            // their existing details.
            for (var i = 0; i < discountSale.SaleLines.Count; i++)
            {
                var discountedLine = discountSale.SaleLines.ElementAt(i);
                var line = sale.SaleLines.FirstOrDefault(l => l.SaleLineIndex == discountedLine.SaleLineIndex);
                line.SaleLineDetails = discountedLine.SaleLineDetails.ToList();
            }
        }

        /// <summary>
        /// Adds a discount to the selected line only when it exists and is neither refunded nor
        /// returned. A line without ticket details must also not be locked, and a ticket line must
        /// have no package details. Otherwise the method does nothing.
        /// </summary>
        public static void AddManualDiscount(Sale sale, BenefitTypes type, decimal amount)
        {
            if (sale.SelectedSaleLine == null)
            {
                return;
            }

            if (sale.SelectedSaleLine.Refunded)
            {
                return;
            }

            if (sale.SelectedSaleLine.TicketDetails == null)
            {
                if (sale.SelectedSaleLine.Locked)
                {
                    return;
                }
            }
            else if (sale.SelectedSaleLine.TicketDetails.PackageDetails != null)
            {
                return;
            }

            if (sale.SelectedSaleLine.Returned)
            {
                return;
            }

            sale.ManualDiscounts.Add(SaleManualDiscount.CreateManualDiscount(sale.SelectedSaleLine.SaleLineIndex, type,
                amount));
        }

        public static void AddManualTicketDiscount(Sale sale, BenefitTypes type, decimal amount, string name = null)
        {
            sale.ManualDiscounts.Add(SaleManualDiscount.CreateTicketDiscount(type, amount, name));
        }

        public static void AddBarcodeTrigger(Sale sale, string barcode)
        {
            sale.Triggers.Add(new SaleTrigger
            {
                Barcode = barcode, TriggerType = TriggerTypes.BarcodeScan
            });
        }

        public static bool IsBarcodePromotionTrigger(string barcode, IEnumerable<SalePromotion> promotions)
        {
            // A null list means no promotion can match.
            if (promotions == null)
            {
                return false;
            }

            return PromotionTriggerHelper.IsBarcodePromotionTrigger(barcode, promotions.ToList());
        }

        public static bool IsPartialRefundDisabled(Sale sale, IEnumerable<SalePromotion> promotions)
        {
            // True when any discount on any line comes from a promotion with ItemCount above one.
            // A discount whose PromotionId matches no promotion yields null, and the comparison is
            // false.
            return sale.SaleLines.Any(s => s.SaleLineDetails.Any(sd =>
                sd.SaleLineDiscounts.Any(d => promotions.FirstOrDefault(p => p.PromotionId == d.PromotionId)?.ItemCount > 1)));
        }

        private static bool HasDecimal(decimal input)
        {
            // Checks for a fraction through the remainder by one: 2.5 gives 0.5, so true; -3 gives
            // 0, so false.
            return Math.Abs(input) % 1 != 0;
        }
    }
}
