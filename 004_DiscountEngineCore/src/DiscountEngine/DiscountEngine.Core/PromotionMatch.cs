/*
 * PromotionMatch records, for each sale line by position, how much quantity one promotion uses
 * there and whether that line counts as an advantage line. A match becomes Applied as soon as any
 * positive quantity is added to it. Merge and Replicate each build a new match through
 * AddAppliedQty, so Applied and Hits in the result are recomputed from the quantities rather than
 * copied. Clear resets the line data and Applied, but leaves Hits as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiscountEngine.Core
{
    public class PromotionMatch
    {
        public PromotionMatch(int count, long promotionId, int promotionType)
        {
            // Creates one tracker per sale line. Every index argument elsewhere is a position in
            // this list, so count must cover all line indexes that callers pass.
            _lines = Enumerable.Range(0, count).Select(i => new PromotionLineMatch()).ToList();
            PromotionId = promotionId;
            PromotionType = promotionType;
        }

        public List<PromotionLineMatch> _lines;

        public override string ToString()
        {
            // For example, Index 3, PromotionId 42, type 1 and used quantities 2, 0, 1 give "3
            // (42, 1): 2,0,1".
            return string.Format("{0} ({1}, {2}): {3}", Index, PromotionId, PromotionType, string.Join(",", _lines.Select(l => l.UsedQty).ToArray()));
        }

        public int Index;

        /// <summary>
        /// Running total of the integer-truncated changes passed to AddAppliedQty. Clear does not
        /// reset it.
        /// </summary>
        public int Hits { get; private set; } = 0;

        public bool Applied { get; private set; } = false;
        public bool NotApplied => !Applied;

        public void Clear()
        {
            foreach(var l in _lines)
            {
                l.UsedQty = 0;
                l.IsAdvantageLine = true;
            }

            Applied = false;
        }

        public long PromotionId;

        public int PromotionType;

        public decimal GetAppliedQty(int index)
        {
            return _lines[index].UsedQty;
        }

        public void AddAppliedQty(int index, decimal change, bool isAdvantage)
        {
            _lines[index].UsedQty += change;
            _lines[index].IsAdvantageLine = isAdvantage;
            // The cast truncates toward zero, so a change of 1.5 adds 1 and a change of -0.5 adds
            // 0.
            Hits += (int) change;

            // Only a positive change sets Applied. A negative change never clears it, even when
            // the quantity drops back to zero.
            if(change > 0)
            {
                Applied = true;
            }
        }

        public void SetLineAsAdvantage(int index, bool isAdvantage)
        {
            _lines[index].IsAdvantageLine = isAdvantage;
        }

        public PromotionMatch Merge(PromotionMatch second)
        {
            // The second match is indexed with this match's line count, so it must have at least
            // as many lines. Index is not carried over and stays 0.
            var result = new PromotionMatch(_lines.Count, PromotionId, PromotionType);

            for(int i = 0; i < _lines.Count; i++)
            {
                result.AddAppliedQty(i, GetAppliedQty(i) + second.GetAppliedQty(i), IsAdvantageLine(i) || second.IsAdvantageLine(i));

                // Advantage flags must agree line by line, otherwise the merge throws. Because the
                // check comes after AddAppliedQty, the partly filled result is simply discarded.
                if(second._lines[i].IsAdvantageLine != _lines[i].IsAdvantageLine)
                {
                    throw new Exception("Merge promotion match with different saleline advantage info is not possible");
                }

                result.SetLineAsAdvantage(i, IsAdvantageLine(i));
            }

            return result;
        }

        public PromotionMatch Replicate()
        {
            // This is a copy of the quantities and flags only. Index stays 0, and Hits and Applied
            // are rebuilt from the copied quantities.
            var result = new PromotionMatch(_lines.Count, PromotionId, PromotionType);

            for (int i = 0; i < _lines.Count; i++)
            {
                result.AddAppliedQty(i, GetAppliedQty(i), IsAdvantageLine(i));
                result.SetLineAsAdvantage(i, IsAdvantageLine(i));
            }

            return result;
        }

        public bool IsAdvantageLine(int index)
        {
            return _lines[index].IsAdvantageLine;
        }
    }
}
