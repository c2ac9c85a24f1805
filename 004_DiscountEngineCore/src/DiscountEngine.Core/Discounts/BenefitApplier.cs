/*
 * Turns a matched promotion into per-unit SaleLineDiscount entries. Apply builds a fresh
 * PromotionApplication for the match and picks a path on BenefitItemCount: zero spreads the
 * benefit over every matched unit through ApplyTicketDiscount, anything else hands it to the
 * cheapest advantage-line units through ApplyBenefit. Most writes go through
 * ApplyDiscountToSaleLine, and each SaleLineDetail stands for one unit of a line. globalState
 * supplies discounts granted by earlier promotions and is only read here. Sale lines, match lines
 * and details are paired by position, so their orders must agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core.Extensions;

namespace DiscountEngine.Core
{
    public class BenefitApplier
    {
        public static PromotionApplication Apply(SalePromotion promotion, PromotionMatch match, IEnumerable<SaleLine> saleLines, HashSet<int> allowedDiscountTypes, DiscountOnDiscountModes discountOnDiscountMode, PromotionApplication globalState, SaleDiscountEngineCard card)
        {
            // New discounts from this call are written into this fresh state, not into
            // globalState, and this state is what the caller gets back.
            var currentState = new PromotionApplication(saleLines).Merge(match);
            if (promotion.BenefitItemCount == 0)
            {
                ApplyTicketDiscount(promotion, match, currentState, saleLines, allowedDiscountTypes, discountOnDiscountMode, globalState, card);
            }
            else
            {
                ApplyBenefit(promotion, match, currentState, saleLines, allowedDiscountTypes, globalState, discountOnDiscountMode, card);
            }
            return currentState;
        }

        /// <summary>
        /// Flat record of one benefited unit, used to describe a promotion's benefit without
        /// applying it; MatchIndex is the only settable property.
        /// </summary>
        public class BenefitDescription
        {
            public BenefitDescription(int saleLineId, BenefitTypes benefitType, decimal benefitAmount, int matchIndex)
            {
                SaleLineId = saleLineId;
                BenefitType = benefitType;
                BenefitAmount = benefitAmount;
                MatchIndex = matchIndex;
            }

            public int SaleLineId { get; private set; }
            public BenefitTypes BenefitType { get; private set; }
            public decimal BenefitAmount { get; private set; }

            //We added matchindex to this object because we need it during the advantage reporting
            public int MatchIndex { get; set; }

            public override string ToString()
            {
                return string.Format("{0}-{1}-{2}-{3}", SaleLineId, BenefitType, BenefitAmount, MatchIndex);
            }

            /// <summary>
            /// Compact key of the numeric benefit type and the amount, e.g. an amount of 10 gives
            /// "&lt;type number&gt;-10"; line and match are left out.
            /// </summary>
            public string ToStringShort()
            {
                return string.Format("{0}-{1}", (int)BenefitType, BenefitAmount);
            }
        }

        /// <summary>
        /// Lazily yields one description per unit the promotion would benefit, so nothing runs
        /// until the result is enumerated.
        /// </summary>
        public static IEnumerable<BenefitDescription> GetBenefitDescription(
            SalePromotion promotion, 
            PromotionMatch match,
            IEnumerable<SaleLine> saleLines)
        {

            if (promotion.BenefitItemCount == 0)
            {
                // Ticket promotions cover every used unit of every matched line, with i counting
                // units within the line.
                foreach (var lineMatch in match._lines)
                {
                    var i = 0;

                    while (i < lineMatch.UsedQty)
                    {
                        yield return new BenefitDescription(i, (BenefitTypes)promotion.BenefitType, promotion.BenefitAmount, match.Index);
                        i++;
                    };
                }
            }
            else
            {
                // Only lines with used quantity qualify, most expensive first, and output stops
                // after BenefitItemCount units; e.g. with a count of 2 and lines at 10 (qty 1) and
                // 5 (qty 3), one entry goes to the 10 line and one to the 5 line.
                var orderedLines = saleLines.Where(sl => match._lines[sl.SaleLineIndex].UsedQty > 0).OrderByDescending(sl => sl.Price);
                int left = promotion.BenefitItemCount;
                foreach (var grp in orderedLines)
                {
                    if (left == 0) break;

                    var qty = Math.Min(left, match._lines[grp.SaleLineIndex].UsedQty);

                    for (int i = 0; i < qty; i++)
                    {
                        yield return new BenefitDescription(grp.SaleLineIndex, (BenefitTypes)promotion.BenefitType, promotion.BenefitAmount, match.Index);
                    }

                    left -= (int)qty;
                }
            }

        }

        /// <summary>
        /// Returns a per-line function: for a percentage promotion with ItemCount 0 it yields that
        /// percentage of the price, otherwise the price itself. The price is the original in
        /// CalculateFromOriginalPrice mode and price minus existing discount in any other mode;
        /// e.g. price 50, discount 10 and 20% give 8.
        /// </summary>
        public Func<SaleLine, decimal> BuildApplier(SalePromotion promotion, PromotionMatch match, DiscountOnDiscountModes discountOnDiscountMode)
        {
            Func<SaleLine, decimal> priceGetter = (SaleLine saleLine) => discountOnDiscountMode == DiscountOnDiscountModes.CalculateFromOriginalPrice ? saleLine.Price : saleLine.Price - saleLine.Discount;
            if (promotion.ItemCount == 0 && promotion.BenefitType == BenefitTypes.Perc)
            {
                return (SaleLine saleLine) => (priceGetter(saleLine) * promotion.BenefitAmount) / 100;
            }
            else
            {
                return priceGetter;
            }
        }

        private static void ApplyTicketDiscount(SalePromotion promotion, PromotionMatch match, PromotionApplication state, IEnumerable<SaleLine> saleLines, HashSet<int> allowedDiscountTypes, DiscountOnDiscountModes discountOnDiscountMode, PromotionApplication globalState, SaleDiscountEngineCard card)
        {
            // Fixed-amount ticket discount, split across matched units in proportion to each
            // unit's base price.
            if (promotion.BenefitType == BenefitTypes.Amount)
            {
                // First pass totals the base price of every matched unit, taking detail j of line
                // i as unit j.
                var totalAmountPerMatch = 0m;
                for (var i = 0; i < saleLines.Count(); i++)
                {
                    var line = saleLines.ElementAt(i);
                    for (var j = 0; j < match.GetAppliedQty(i); j++)
                    {
                        var basePriceForDiscount = CalculateBasePriceForDiscount(line.Price, globalState.GetDetails(i)[j].Discount, discountOnDiscountMode);
                        totalAmountPerMatch += basePriceForDiscount;
                    }
                }

                // With nothing to share no discount is written, and returning here also keeps the
                // division below from dividing by zero.
                if (totalAmountPerMatch == 0)
                    return;

                // The discount is capped at the matched total, so the proportion is at most 1;
                // e.g. 10 off units priced 30, 20 and 50 gives 0.1 and shares of 3, 2 and 5.
                var discountToApply = Math.Min(promotion.BenefitAmount, totalAmountPerMatch);
                var discountProportionQty = discountToApply / totalAmountPerMatch;
                SaleLineDiscount slsd = null;

                for (var i = 0; i < saleLines.Count(); i++)
                {
                    var line = saleLines.ElementAt(i);
                    var matchQty = match.GetAppliedQty(i);
                    for (int j = 0; j < globalState.GetDetails(i).Count; j++)
                    {
                        // Stops once every matched unit of this line has received a share.
                        if (matchQty == 0)
                            break;

                        var detail = globalState.GetDetails(i)[j];

                        // Units carrying any discount type outside allowedDiscountTypes are
                        // skipped and don't use up a matched unit.
                        var canApply = !detail.SaleLineDiscounts.Any(d => !allowedDiscountTypes.Contains(d.PromotionType));
                        if (canApply)
                        {
                            decimal basePriceForDiscount = CalculateBasePriceForDiscount(line.Price, detail.Discount, discountOnDiscountMode);

                            // Zero-price units get nothing and also don't use up a matched unit.
                            if (basePriceForDiscount == 0.0m)
                                continue;

                            // Each share is rounded to cents and subtracted from discountToApply,
                            // so the rounding leftover stays in discountToApply.
                            var discountForSaleLineDetail = (discountProportionQty * basePriceForDiscount).Round(2);

                            slsd = new SaleLineDiscount(discountForSaleLineDetail, promotion.PromotionType, promotion.BenefitType, promotion.PromotionId);

                            state.GetDetails(i)[j].SaleLineDiscounts.Add(slsd);

                            discountToApply -= discountForSaleLineDetail;

                            matchQty--;
                        }
                    }
                }

                // Adds the rounding leftover to the last created discount; e.g. 10 over three
                // units of 30 gives 3.33 each and leaves 0.01, so the last becomes 3.34.
                if (slsd != null)
                {
                    slsd.UnitDiscount += discountToApply;
                }
            }
            else
            {
                // Each matched line goes to ApplyDiscountToSaleLine with itemsLeft 0, so the
                // last-unit adjustment there never fires and scaling stays off.
                if (promotion.BenefitType == BenefitTypes.Perc)
                {
                    for (var idx = 0; idx < saleLines.Count(); idx++)
                    {
                        var lineQty = match.GetAppliedQty(idx);
                        var line = saleLines.ElementAt(idx);
                        var listWithLine = saleLines.ToList();


                        var totalAmountPerMatch = GetTotalAmountForLinesInMatch(match, listWithLine);
                        if (lineQty > 0)
                        {
                            ApplyDiscountToSaleLine(line.Price, idx, lineQty, promotion, 0, state, globalState, allowedDiscountTypes, discountOnDiscountMode, totalAmountPerMatch, card);
                        }
                    }
                }
                else
                {
                    // ForAmount ticket discounts use the same per-line loop as the percentage
                    // path.
                    if (promotion.BenefitType == BenefitTypes.ForAmount)
                    {
                        for (var idx = 0; idx < saleLines.Count(); idx++)
                        {
                            var lineQty = match.GetAppliedQty(idx);
                            var line = saleLines.ElementAt(idx);
                            var listWithLine = saleLines.ToList();

                            var totalAmountPerMatch = GetTotalAmountForLinesInMatch(match, listWithLine);
                            if (lineQty > 0)
                            {
                                ApplyDiscountToSaleLine(line.Price, idx, lineQty, promotion, 0, state, globalState, allowedDiscountTypes, discountOnDiscountMode, totalAmountPerMatch, card);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Price minus discounts already on the unit in CalculateFromDiscountedPrice mode, the full
        /// price in any other mode; e.g. 50 with 10 already off gives 40 or 50.
        /// </summary>
        private static decimal CalculateBasePriceForDiscount(decimal originalPrice, decimal totalDiscount, DiscountOnDiscountModes discountOnDiscountMode)
        {
            return discountOnDiscountMode == DiscountOnDiscountModes.CalculateFromDiscountedPrice
                            ? originalPrice - totalDiscount
                            : originalPrice;
        }

        /// <summary>
        /// Passes qty as itemsLeft, so itemsLeft reaches 1 on the last requested unit and that unit
        /// absorbs rounding for Amount and ForAmount.
        /// </summary>
        public static void ApplyDiscountToSaleLine(decimal price, int lineIndex, decimal qty, SalePromotion promotion, PromotionApplication currentState, PromotionApplication globalState, HashSet<int> allowedDiscountTypes, DiscountOnDiscountModes discountOnDiscountMode, decimal totalAmountPerMatch, SaleDiscountEngineCard card) {
            ApplyDiscountToSaleLine(price, lineIndex, qty, promotion, qty, currentState, globalState, allowedDiscountTypes, discountOnDiscountMode, totalAmountPerMatch, card);
        }

        /// <summary>
        /// Writes one discount per unit, each unit being one detail, until qty units are covered or
        /// the details run out. itemsLeft of int.MaxValue marks scaling, 0 turns off the last-unit
        /// adjustment, and any other value counts units still owed.
        /// </summary>
        private static void ApplyDiscountToSaleLine(decimal price, int lineIndex, decimal qty, SalePromotion promotion, decimal itemsLeft, PromotionApplication currentState, PromotionApplication globalState, HashSet<int> allowedDiscountTypes, DiscountOnDiscountModes discountOnDiscountMode, decimal totalAmountPerMatch, SaleDiscountEngineCard card)
        {
            var globalDetails = globalState.GetDetails(lineIndex);
            var isScaling = itemsLeft == int.MaxValue;
            var usedFirstDetail = false;
            var totalBenefitAmount = promotion.BenefitAmount;
            // For ticket promotions the benefit applies per unit, so it is multiplied by the
            // quantity.
            if (promotion.BenefitItemCount == 0)
                totalBenefitAmount *= qty;

            // For ForAmount this is what must come off the matched total; e.g. 3 units of 10
            // offered for 20 give 30 - 20 = 10.
            var totalAmountForBenefit = totalAmountPerMatch - totalBenefitAmount; // Cantidad con la que se hizo la proporción

            for (int i = 0; i < globalDetails.Count; i++)
            {
                var detailIndex = i;

                // Until a detail is skipped, the index jumps past the last detail holding this
                // promotion in either state, so successive units land on successive details; after
                // a skip the plain loop index is used.
                if (!usedFirstDetail)
                {
                    var globalDetailIndex = GetDetailIndex(globalDetails, promotion);
                    var currentDetailIndex = GetDetailIndex(currentState.GetDetails(lineIndex), promotion);
                    detailIndex = Math.Max(globalDetailIndex, currentDetailIndex);
                }

                var globalDetail = globalDetails[detailIndex];
                var currentDetail = currentState.GetDetails(lineIndex)[detailIndex];

                var hasNoDiscount = globalDetail.SaleLineDiscounts.None();
                // Stacking needs every existing discount on the unit to be of an allowed type; All
                // is also true when there are none.
                var allowsStacking = globalDetail.SaleLineDiscounts.All(d => allowedDiscountTypes.Contains(d.PromotionType));
                if (hasNoDiscount || allowsStacking)
                {
                    // A unit that already carries this promotion in globalState is not discounted
                    // again.
                    var currentDetailExists = globalDetail.SaleLineDiscounts.Any(s => s.PromotionId == promotion.PromotionId);
                    if (!currentDetailExists)
                    {
                        usedFirstDetail = false;
                        decimal basePriceForDiscount = CalculateBasePriceForDiscount(price, globalDetail.Discount, discountOnDiscountMode);

                        // A unit with nothing left to discount is skipped without using up
                        // quantity.
                        if (basePriceForDiscount == 0.0m)
                        {
                            usedFirstDetail = true;
                            continue;
                        }

                        if (promotion.BenefitType == BenefitTypes.Perc) {
                            // Percentages above 100 are capped; e.g. 25% of a base of 40 gives
                            // 10.00.
                            var benefitAmount = Math.Min(promotion.BenefitAmount, 100);
                            currentDetail.SaleLineDiscounts.Add(new SaleLineDiscount((basePriceForDiscount * benefitAmount / 100).Round(2), promotion.PromotionType, promotion.BenefitType, promotion.PromotionId));
                        }
                        else if (promotion.BenefitType == BenefitTypes.Amount)
                        {
                            // Share of the fixed amount in proportion to this line's price over
                            // the match total; e.g. 10 off a total of 100 gives 3.00 for a unit
                            // priced 30.
                            var effectiveBenefit = (promotion.BenefitAmount / totalAmountPerMatch * price).Round(2);
                            if (itemsLeft == 1)
                            {
                                // Le resto el redondeo del proporción porque se suma al final igual
                                effectiveBenefit = promotion.BenefitAmount - currentState.TotalDiscount;
                            }
                            // A unit is never discounted below zero: the share is cut to its base
                            // price.
                            if (effectiveBenefit > basePriceForDiscount) {
                                effectiveBenefit = basePriceForDiscount;
                            }

                            currentDetail.SaleLineDiscounts.Add(new SaleLineDiscount(Math.Min(basePriceForDiscount, effectiveBenefit), promotion.PromotionType, promotion.BenefitType, promotion.PromotionId));
                        }
                        else if (promotion.BenefitType == BenefitTypes.ForAmount)
                        {
                            // Spreads totalAmountForBenefit over units by price; with 10 to remove
                            // from a 30 total, each unit priced 10 gets 3.33.
                            var effectiveBenefit = (totalAmountForBenefit / totalAmountPerMatch * price).Round(2);
                            // The expression reduces to totalAmountForBenefit minus
                            // currentState.TotalDiscount; in the example, if the 6.66 given to the
                            // first two units is in TotalDiscount, the last gets 3.34. With
                            // scaling this happens when qty is down to one.
                            if (itemsLeft == 1 || (qty == 1 && isScaling))
                            {
                                // Le resto el redondeo del proporción porque se suma al final igual
                                effectiveBenefit = totalAmountForBenefit - effectiveBenefit - currentState.TotalDiscount + effectiveBenefit;
                            }
                            if (effectiveBenefit > basePriceForDiscount)
                            {
                                effectiveBenefit = basePriceForDiscount;
                            }

                            currentDetail.SaleLineDiscounts.Add(new SaleLineDiscount(effectiveBenefit, promotion.PromotionType, promotion.BenefitType, promotion.PromotionId));
                        }

                        // One unit done; itemsLeft counts down only outside scaling, where
                        // int.MaxValue means unlimited.
                        qty--;
                        if (itemsLeft != int.MaxValue)
                        {
                            itemsLeft--;
                        }
                        if (qty == 0)
                            break;
                        continue;
                    }
                }

                // Reached when this unit was not discounted, so later iterations use the loop
                // index directly.
                usedFirstDetail = true;
                if (qty == 0)
                    break;
            }
        }

        /// <summary>
        /// Encuentra el índice del detalle por donde se debe continuar aplicando descuentos para la promoción indicada.
        /// </summary>
        private static int GetDetailIndex(List<SaleLineDetail> details, SalePromotion promotion)
        {
            // Resumes after the last detail carrying the promotion. It starts at 0 if none carries
            // it and stays on the final detail when that one does; e.g. with four details and the
            // promotion on detail 1 this returns 2, on detail 3 it returns 3.
            var lastApplied = details.LastOrDefault(d => d.SaleLineDiscounts.Any(sld => sld.PromotionId == promotion.PromotionId));
            if (lastApplied == null)
                return 0;

            var idx = details.IndexOf(lastApplied);
            if (idx == details.Count - 1)
                return idx;

            return idx + 1;
        }

        /// <summary>
        /// Gives the benefit to advantage-line units cheapest first, up to BenefitItemCount units,
        /// or to all of them when Scaling sets the limit to int.MaxValue.
        /// </summary>
        private static void ApplyBenefit(SalePromotion promotion, PromotionMatch match, PromotionApplication state, IEnumerable<SaleLine> saleLines, HashSet<int> allowedDiscountTypes, PromotionApplication globalState, DiscountOnDiscountModes discountOnDiscountMode, SaleDiscountEngineCard card)
        {
            var left = (promotion.BenefitItemCount > 0 && !promotion.Scaling) ? promotion.BenefitItemCount : int.MaxValue;

            var linesCount = saleLines.Count();
            // Maps each line to its position; two lines that compare equal would make Add throw.
            var saleLineIndex = new Dictionary<SaleLine, int>(linesCount);
            var linesOrderedByPrice = new List<SaleLine>(linesCount);
            for (int i = 0; i < linesCount; i++)
            {
                var line = saleLines.ElementAt(i);
                saleLineIndex.Add(line, i);
                if (match.GetAppliedQty(i) > 0 && match.IsAdvantageLine(i))
                {
                    linesOrderedByPrice.Add(line);
                }
            }

            // ordena por price
            foreach (var line in linesOrderedByPrice.OrderBy(s => s.Price).ToList())
            {
                // Ascending price puts the benefit on the cheapest units; e.g. one benefit unit
                // with lines at 5 and 8 discounts the unit at 5.
                if (left <= 0)
                    break;

                var i = saleLineIndex[line];
                var qty = Math.Min(left, match.GetAppliedQty(i));

                var totalAmountPerMatch = GetTotalAmountForLinesInMatch(match, saleLines.ToList());
                // left is passed as itemsLeft, so the unit that brings it to 1 takes the rounding
                // adjustment.
                ApplyDiscountToSaleLine(line.Price, i, qty, promotion, left, state, globalState, allowedDiscountTypes, discountOnDiscountMode, totalAmountPerMatch, card);
                if (left != int.MaxValue)
                    left -= (int)qty;
            }
        }

        /// <summary>
        /// Sums price times used quantity over advantage lines, pairing match._lines[i] with
        /// saleLines[i] by position; e.g. prices 10 and 5 used 2 and 1 times give 25.
        /// </summary>
        public static decimal GetTotalAmountForLinesInMatch(PromotionMatch match, List<SaleLine> saleLines)
        {
            decimal totalAmountPerMatch = 0;
            var iteratedList = saleLines.ToList();
            for (int i = 0; i < match._lines.Count(); i++)
            {
                if (match._lines[i].UsedQty > 0 && match._lines[i].IsAdvantageLine)
                {
                    totalAmountPerMatch += iteratedList[i].Price * match._lines[i].UsedQty;
                }
            }

            return totalAmountPerMatch;
        }
    }
}
