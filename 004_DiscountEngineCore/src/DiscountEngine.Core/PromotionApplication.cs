/*
 * Tracks, for each sale line, how much quantity each promotion type has used and which discounts
 * each unit carries. A PromotionApplication holds one PromotionLineApplication per sale line, kept
 * in sale-line order. AddAppliedQty adds up quantities per promotion type. Each Merge overload
 * replicates this instance and folds in a match, a combination or another application, so the
 * source is left unchanged; the exception is Merge(null), which returns this. Lines are addressed
 * by index throughout, so every source being merged needs at least as many lines, in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core.Extensions;

namespace DiscountEngine.Core
{
    /// <summary>
    /// Per-line state: Details holds one entry per whole unit of Qty, and UsedQty holds (promotion
    /// type, quantity) pairs, which AddAppliedQty keeps to one pair per type.
    /// </summary>
    public class PromotionLineApplication
    {
        public PromotionLineApplication()
        {
        }

        /// <summary>
        /// One detail per whole unit: a Qty of 2.5 gives two entries, because the count is cast to
        /// int.
        /// </summary>
        public List<SaleLineDetail> Details { get; set; }
        public List<Tuple<int, decimal>> UsedQty { get; set; }
        public decimal Qty { get; set; }

        public decimal Discount => Details.Sum(d => d.Discount);
    }

    public class PromotionApplication
    {
        protected List<PromotionLineApplication> _lines;
        private static StringBuilder _stringBuilder = new StringBuilder();

        public decimal EarnedPoints { get; set; }
        public decimal BurnedPoints { get; set; }

        /// <summary>
        /// Sale triggers recorded against this application; Replicate copies the list and
        /// Merge(second) unions both lists.
        /// </summary>
        public List<SaleTrigger> triggers = new List<SaleTrigger>();

        /// <summary>
        /// Only reserves capacity; the list stays empty until Init, Replicate or Merge adds lines.
        /// </summary>
        public PromotionApplication(int lineCount)
        {
            _lines = new List<PromotionLineApplication>(lineCount);
        }

        /// <summary>
        /// saleLines is enumerated twice, once for the count and once by Init.
        /// </summary>
        public PromotionApplication(IEnumerable<SaleLine> saleLines) : this(saleLines.Count())
        {
            Init(saleLines);
        }


        private void Init(IEnumerable<SaleLine> saleLines)
        {
            // Each sale line starts with no used quantity and blank unit details.
            foreach (var saleLine in saleLines)
                _lines.Add(new PromotionLineApplication
                {
                    UsedQty = new List<Tuple<int, decimal>>(),
                    Qty = saleLine.Qty,
                    Details = Enumerable.Range(0, (int)saleLine.Qty).Select(r => new SaleLineDetail()).ToList()
                });
        }

        /// <summary>
        /// Appends "type-qty-" for each pair to whatever the builder already holds and returns its
        /// whole content, e.g. pairs (1, 2) and (3, 1) give "1-2-3-1-" on an empty builder.
        /// </summary>
        private string GetLineKey(PromotionLineApplication line, StringBuilder builder)
        {
            foreach (var tuple in line.UsedQty)
                builder.Append($"{tuple.Item1}-{tuple.Item2}-");

            return builder.ToString();
        }

        public PromotionApplication Replicate()
        {
            var result = new PromotionApplication(_lines.Count);

            for (var i = 0; i < _lines.Count; i++)
            {
                var clonedLine = new PromotionLineApplication
                {
                    Qty = _lines[i].Qty,
                    Details = new List<SaleLineDetail>((int)_lines[i].Qty),
                    UsedQty = _lines[i].UsedQty.ToList()
                };

                result._lines.Add(clonedLine);

                // Only SaleLineDiscounts is carried into the new details, as a fresh list holding
                // the same entries; the source line needs at least (int)Qty details.
                for (var j = 0; j < (int)_lines[i].Qty; j++)
                    clonedLine.Details.Add(new SaleLineDetail
                        { SaleLineDiscounts = _lines[i].Details[j].SaleLineDiscounts.ToList() });


                result.triggers = triggers.ToList();
            }

            result.EarnedPoints = EarnedPoints;
            result.BurnedPoints = BurnedPoints;

            return result;
        }

        /// <summary>
        /// Set to true by AddAppliedQty on a positive change, assigned by the Merge overloads, and
        /// reset by Clear.
        /// </summary>
        public bool Applied { get; private set; }

        public bool NotApplied => !Applied;

        /// <summary>
        /// Empties used quantities and per-unit discounts but keeps the lines, details, triggers
        /// and points.
        /// </summary>
        public void Clear()
        {
            foreach (var line in _lines)
            {
                line.UsedQty.Clear();
                line.Details.ForEach(d => { d.SaleLineDiscounts.Clear(); });
            }

            Applied = false;
        }


        /// <summary>
        /// Sums the quantities of the types not ignored: with [(1, 2), (3, 1)] and ignoredTypes {3}
        /// the result is 2.
        /// </summary>
        public decimal GetAppliedQty(int index, HashSet<int> ignoredTypes)
        {
            return _lines[index].UsedQty.Where(r => !ignoredTypes.Contains(r.Item1)).Sum(r => r.Item2);
        }

        /// <summary>
        /// Tuples are immutable, so the pair for this type is removed and re-added with the summed
        /// quantity, which moves it to the end of the list: (3, 1) plus a change of 2 becomes (3,
        /// 3).
        /// </summary>
        public void AddAppliedQty(int index, decimal change, int promotionType)
        {
            var previous =
                _lines[index].UsedQty.FirstOrDefault(r => r.Item1 == promotionType);
            if (previous != null) _lines[index].UsedQty.Remove(previous);
            _lines[index].UsedQty.Add(Tuple.Create(promotionType, (previous?.Item2 ?? decimal.Zero) + change));
            // Zero or negative changes leave the flag as it was.
            if (change > decimal.Zero) Applied = true;
        }

        public PromotionApplication Merge(PromotionMatchCombination combination)
        {
            var result = Replicate();

            for (var i = 0; i < _lines.Count; i++)
            {
                // Every match in the combination adds its quantity for line i under its own
                // promotion type.
                foreach (var match in combination._matches)
                    result.AddAppliedQty(i, match.GetAppliedQty(i), match.PromotionType);
                // The final flag comes only from the two sources and replaces whatever
                // AddAppliedQty set on the result.
                result.Applied = Applied || combination.Applied;
            }

            return result;
        }

        public PromotionApplication Merge(PromotionMatch match)
        {
            var result = Replicate();

            for (var i = 0; i < _lines.Count; i++)
            {
                result.AddAppliedQty(i, match.GetAppliedQty(i), match.PromotionType);
                result.Applied = Applied || match.Applied;
            }

            return result;
        }

        /// <summary>
        /// Sums used quantities, unions discounts and triggers, and adds points; a null second
        /// returns this same instance, not a copy.
        /// </summary>
        public PromotionApplication Merge(PromotionApplication second)
        {
            if (second == null)
                return this;

            var result = new PromotionApplication(_lines.Count);

            for (var i = 0; i < _lines.Count; i++)
            {
                var clonedLine = new PromotionLineApplication
                {
                    Qty = _lines[i].Qty,
                    Details = new List<SaleLineDetail>((int)_lines[i].Qty),
                    UsedQty = _lines[i].UsedQty.ToList()
                };

                result._lines.Add(clonedLine);

                // Going through AddAppliedQty sums a type found in both, so (2, 1) here and (2, 3)
                // in second give (2, 4).
                foreach (var tuple in second._lines[i].UsedQty)
                    result.AddAppliedQty(i, tuple.Item2, tuple.Item1);

                // Union drops duplicate discounts under their default equality; second needs at
                // least (int)Qty details on this line.
                for (var j = 0; j < (int)_lines[i].Qty; j++)
                    clonedLine.Details.Add(new SaleLineDetail
                    {
                        SaleLineDiscounts = _lines[i].Details[j].SaleLineDiscounts
                            .Union(second._lines[i].Details[j].SaleLineDiscounts).ToList()
                    });


                result.Applied = Applied || second.Applied;
                result.triggers = triggers.Union(second.triggers).ToList();
            }

            result.EarnedPoints = EarnedPoints + second.EarnedPoints;
            result.BurnedPoints = BurnedPoints + second.BurnedPoints;

            return result;
        }


        public decimal TotalDiscount => _lines.Sum(l => l.Discount);

        /// <summary>
        /// Returns the live list, so edits to it change this application.
        /// </summary>
        public List<SaleLineDetail> GetDetails(int index)
        {
            return _lines[index].Details;
        }
    }
}
