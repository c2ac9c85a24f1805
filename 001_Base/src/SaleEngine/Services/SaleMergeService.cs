/*
 * Folds one sale into another in place and returns the main sale. Lines are added first, then line
 * discounts are re-created against the added lines. The addition's ticket discount is copied only
 * if the main sale has none. Finally the addition is recorded as a merged transaction, and its
 * restoration point and payments are appended.
 */
using Alvono.Base.Base.Enums;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleEngine.Services
{
    public static class SaleMergeService
    {
        public static Sale MergeSales(Sale mainSale, Sale addition)
        {
            // Captured before adding, so each line discount can be traced by Guid to its line in
            // the main sale and re-created with the index that line has there. Duplicate indexes
            // in the addition make ToDictionary throw.
            var lineMapping = addition.SaleLines.ToDictionary(sl => sl.SaleLineIndex, sl => sl.Guid);

            foreach (var line in addition.SaleLines)
            {
                mainSale.AddSaleLine(line);
            }

            foreach (var manualDiscount in addition.ManualDiscounts.Collection.Where(d => d.PromotionType == (int)PromotionTypes.LineDiscount))
            {
                if (manualDiscount is SaleManualDiscount lineDiscount && lineMapping.ContainsKey(lineDiscount.SaleLineIndex))
                {
                    var targetLine = mainSale.SaleLines.FirstOrDefault(sl => sl.Guid == lineMapping[lineDiscount.SaleLineIndex]);

                    if (targetLine != null)
                    {
                        var newDiscount = SaleManualDiscount.CreateManualDiscount(targetLine.SaleLineIndex, manualDiscount.BenefitType, manualDiscount.BenefitAmount);
                        mainSale.ManualDiscounts.Add(newDiscount);
                    }
                }
            }

            // An existing ticket discount on the main sale wins, and the addition's ticket
            // discount is dropped.
            if (!mainSale.ManualDiscounts.HasTicketDiscount && addition.ManualDiscounts.HasTicketDiscount)
            {
                var ticketDiscount = addition.ManualDiscounts.GetTicketDiscount();
                if (ticketDiscount != null)
                {
                    SaleTicketDiscount newDiscount = (SaleTicketDiscount)SaleManualDiscount.CreateTicketDiscount(ticketDiscount.BenefitType, ticketDiscount.BenefitAmount);
                    mainSale.ManualDiscounts.Add(newDiscount);
                }
            }

            var transactionInfo = TransactionInfo.FromSale(addition);
            mainSale.MergedTransactions.Add(transactionInfo);
            mainSale.RestorationPoint = MergeRestorationPoints(mainSale, addition);

            foreach (var payment in addition.Payments)
                mainSale.Payments.Add(payment);

            return mainSale;
        }

        /// <summary>
        /// Appends to the main sale's existing list rather than to a copy, and creates a new list
        /// only when that list is null.
        /// </summary>
        private static List<SaleLine> MergeRestorationPoints(Sale mainSale, Sale addition)
        {
            var retVal = mainSale?.RestorationPoint ?? new List<SaleLine>();
            foreach (var r in addition?.RestorationPoint ?? new List<SaleLine>())
                retVal.Add(r);

            return retVal;
        }
    }
}
