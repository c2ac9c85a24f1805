/*
 * PromotionMatchCombination gives each sale line one slot per whole unit of quantity. Each slot
 * lists the (candidate id, promotion type) pairs that occupy it. A slot can take a new match only
 * if every current occupant's type is in allowedTypes, so an empty slot always qualifies. CanAdd
 * checks the promotion's trigger filter and the slot room on every line. Add writes a match's used
 * quantities into the slots under match.Index and records the triggers it consumed. Replicate
 * gives each branch of a search its own slot lists, while the PromotionMatch and trigger objects
 * stay shared.
 */
using Alvono.Base.Extensions;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiscountEngine.Core
{
    public class PromotionMatchCombinationLine
    {
        public List<PromotionMatchCombinationLineDetail> Data;

        public PromotionMatchCombinationLine(decimal qty) : this()
        {
            // The cast truncates, so a quantity of 2.5 gets 2 slots and the fractional part has no
            // slot.
            Data = Enumerable.Range(0, (int)qty).Select(i => new PromotionMatchCombinationLineDetail()).ToList();
        }

        public PromotionMatchCombinationLine()
        {
        }

        public PromotionMatchCombinationLine Replicate()
        {
            return new PromotionMatchCombinationLine().With(p =>
            {
                p.Data = Data.Select(d => d.Replicate()).ToList();
            });
        }

        public override string ToString()
        {
            // For example, "1+4,,2" means slot 0 holds candidates 1 and 4, slot 1 is empty, and
            // slot 2 holds candidate 2.
            return string.Join(",", Data.Select(d => string.Join("+", d.AppliedMatches.Select(m => m.Item1).ToArray())).ToArray());
        }

        /// <summary>
        /// This is all or nothing. It picks the first qty eligible slots in order and commits only
        /// if it found enough. On false, Data is unchanged. A qty of 0 returns true with no change.
        /// A negative or fractional qty (for example 1.5 → 0.5 → -0.5) never reaches exactly zero,
        /// so it returns false.
        /// </summary>
        public bool Apply(decimal qty, int candidateId, int type, HashSet<int> allowedTypes)
        {
            var qtyToBeApplied = qty;
            List<Tuple<int, Tuple<int, int>>> itemsToBeApplied = new List<Tuple<int, Tuple<int, int>>>();

            for (int index = 0; index < Data.Count; index++)
            {
                if (qtyToBeApplied == 0)
                {
                    break;
                }

                // If all already applied matches are of allowed types, this slot can be used.
                if (Data[index].AppliedMatches.All(m => allowedTypes.Contains(m.Item2)))
                {
                    // Item1 is the slot index, and Item2 is the (candidate id, type) pair to add
                    // to that slot.
                    itemsToBeApplied.Add(Tuple.Create(index, Tuple.Create(candidateId, type)));
                    qtyToBeApplied--;
                }
            }

            if (qtyToBeApplied == 0)
            {
                // If we have all items to be applied, apply them all. Otherwise, apply none of them.
                foreach (var item in itemsToBeApplied)
                {
                    Data[item.Item1].AppliedMatches.Add(item.Item2);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// It uses the same scan as Apply but writes nothing, so a true result means Apply with the
        /// same arguments would succeed on the current Data.
        /// </summary>
        public bool CanApply(decimal qty, int candidateId, int type, HashSet<int> allowedTypes)
        {
            var qtyToBeApplied = qty;

            for (int index = 0; index < Data.Count; index++)
            {
                if (qtyToBeApplied == 0)
                {
                    break;
                }

                if (Data[index].AppliedMatches.All(m => allowedTypes.Contains(m.Item2)))
                {
                    // Can use line slot
                    qtyToBeApplied--;
                }
            }

            return qtyToBeApplied == 0;
        }

        /// <summary>
        /// Removes every pair carrying this candidate id from every slot, whatever its type.
        /// </summary>
        public void Remove(int candidateId)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                var itemsToBeRemoved = new List<int>();

                for (Int32 j = 0; j < Data[i].AppliedMatches.Count; j++)
                {
                    if (Data[i].AppliedMatches[j].Item1 == candidateId)
                    {
                        itemsToBeRemoved.Add(j);
                    }
                }

                // Removal starts from the highest position, so earlier RemoveAt calls do not shift
                // positions that are still pending.
                itemsToBeRemoved.Reverse();

                foreach (var item in itemsToBeRemoved)
                {
                    Data[i].AppliedMatches.RemoveAt(item);
                }
            }
        }
    }

    public class PromotionMatchCombinationLineDetail
    {
        /// <summary>
        /// Item1 is the candidate id matched by Remove. Item2 is the promotion type checked against
        /// allowedTypes.
        /// </summary>
        public List<Tuple<int, int>> AppliedMatches = new List<Tuple<int, int>>();

        public PromotionMatchCombinationLineDetail Replicate()
        {
            return new PromotionMatchCombinationLineDetail().With(p =>
            {
                // Copies the list so the replica can gain or lose occupants independently. The
                // tuples themselves are immutable.
                p.AppliedMatches = AppliedMatches.ToList();
            });
        }
    }

    public class PromotionMatchCombination
    {
        /// <summary>
        /// Positions line up with the sale lines given to the constructor and with the line indexes
        /// of each added PromotionMatch.
        /// </summary>
        public List<PromotionMatchCombinationLine> _lines;
        public List<PromotionMatch> _matches = new List<PromotionMatch>();

        /// <summary>
        /// Each trigger is paired with the id of the promotion that consumed it.
        /// </summary>
        public List<Tuple<SaleTrigger, long>> _triggers = new List<Tuple<SaleTrigger, long>>();

        public PromotionMatchCombination(IEnumerable<SaleLine> saleLines)
        {
            _lines = saleLines.Select(sl => new PromotionMatchCombinationLine(sl.Qty)).ToList();
        }

        protected PromotionMatchCombination()
        {
        }

        public bool Applied { get; private set; } = false;
        public bool NotApplied => !Applied;

        public bool Add(PromotionMatch match, SalePromotion promotion, IEnumerable<SaleTrigger> saleTriggers, HashSet<int> allowedTypes, SaleDiscountEngineCard card = null)
        {
            // A match with no positive quantity is refused and leaves the combination untouched.
            if(match.NotApplied)
            {
                return false;
            }

            for(int i = 0; i < match._lines.Count; i++)
            {
                // match.Index is the candidate id stored in the slots. Remove keys on it, so it
                // must be distinct per match for removal to be precise.
                _lines[i].Apply(match._lines[i].UsedQty, match.Index, match.PromotionType, allowedTypes); 
            }

            foreach (var trigger in PromotionFilters.GetAppliedTriggers(saleTriggers, promotion, card))
            {
                _triggers.Add(Tuple.Create(trigger, promotion.PromotionId));
            }

            Applied = true;
            _matches.Add(match);

            return true;
        }

        public bool CanAdd(PromotionMatch match, HashSet<int> allowedTypes, SalePromotion promotion, IEnumerable<SaleTrigger> saleTriggers, SaleDiscountEngineCard card)
        {
            // The trigger filter runs before the slot scan. It also receives this combination and
            // whether the promotion's ItemCount is 0.
            if(!PromotionFilters.IsPromotionTriggered(promotion.PromotionTriggers, saleTriggers, this, promotion.PromotionId, promotion.ItemCount == 0, card))
            {
                return false;
            }

            for (int i = 0; i < match._lines.Count; i++)
            {
                // Every line must have room for its used quantity. The first line without room
                // stops the check.
                if(!_lines[i].CanApply(match._lines[i].UsedQty, match.Index, match.PromotionType, allowedTypes))
                {
                    return false;
                }
            }

            return true;
        }

        public override string ToString()
        {
            return string.Join(" -> ", _matches.Select(m => $"{m.Index}").ToArray());
        }

        public PromotionMatchCombination Replicate()
        {
            // Slot lists are copied deeply. _matches and _triggers become new lists holding the
            // same elements. None of these steps sets Applied, so it is not carried over.
            return new PromotionMatchCombination().With(p =>
            {
                p._lines = _lines.Select(m => m.Replicate()).ToList();
            }, p =>
            {
                p._matches = _matches.ToList();
            }, p =>
            {
                p._triggers = _triggers.ToList();
            });
        }
    }
}
