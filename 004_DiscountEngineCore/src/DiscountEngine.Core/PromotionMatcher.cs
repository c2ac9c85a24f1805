using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core.Extensions;

namespace DiscountEngine.Core
{
    /// <summary>
    /// Finds how one promotion applies to the lines of a cluster. Each match is one application: ItemCount units
    /// taken from the promotion's lists (at least MinHit, at most MaxHit per list), the dearest units first, again
    /// and again while units are left; the same application is offered once (the processor weights it by how often
    /// it fits). A promotion without ItemCount takes every unit its lists cover; a scaling one takes all
    /// applications in one match. A promotion that cannot apply suggests the items of the lists that are short.
    /// </summary>
    public static class PromotionMatcher
    {
        public static (List<PromotionMatch> Matches, List<Processor.SuggestCandidate> Suggestions) Match(SalePromotion promotion, List<SaleLine> saleLines, IEnumerable<SaleTrigger> saleTriggers, PromotionMatch seed, Dictionary<long, HashSet<int>> mapping, HashSet<int> allowedTypes, SaleDiscountEngineCard card)
        {
            var matches = new List<PromotionMatch>();
            var suggestions = new List<Processor.SuggestCandidate>();
            if (!PromotionFilters.IsPromotionTriggered(promotion.PromotionTriggers, saleTriggers, null, promotion.PromotionId, promotion.ItemCount == 0, card))
            {
                return (matches, suggestions);
            }

            // units of a line that carry no discount this promotion may not be stacked on
            var free = saleLines.Select(l => (int)l.Qty - l.SaleLineDetails.Count(d => d.SaleLineDiscounts.Any(x => !allowedTypes.Contains(x.PromotionType)))).ToArray();
            var lists = promotion.PromotionsLists
                .Select(l => (List: l, Lines: Enumerable.Range(0, saleLines.Count).Where(i => free[i] > 0 && InList(l, saleLines[i], mapping)).OrderByDescending(i => saleLines[i].Price).ToList()))
                .ToList();

            if (promotion.ItemCount == 0)
            {
                var match = seed.Replicate();
                foreach (var i in lists.SelectMany(l => l.Lines).Distinct())
                {
                    match.AddAppliedQty(i, free[i], true);
                }
                var amount = Enumerable.Range(0, saleLines.Count).Sum(i => match.GetAppliedQty(i) * saleLines[i].Price);
                if ((!promotion.MinAmount.HasValue || amount >= promotion.MinAmount) && (!promotion.MaxAmount.HasValue || amount <= promotion.MaxAmount))
                {
                    matches.Add(match);
                }
                return (matches, suggestions);
            }

            var total = seed.Replicate();
            var used = new int[saleLines.Count];
            var advantage = new bool?[saleLines.Count];
            while (Fill(promotion, lists, 0, 0, 0, promotion.ItemCount, used, advantage, free.Select((f, i) => f - (int)total.GetAppliedQty(i)).ToArray()))
            {
                var match = seed.Replicate();
                for (int i = 0; i < saleLines.Count; i++)
                {
                    match.AddAppliedQty(i, used[i], advantage[i] ?? true);
                    total.AddAppliedQty(i, used[i], used[i] > 0 ? advantage[i].Value : total.IsAdvantageLine(i));
                }
                if (!matches.Any(m => Enumerable.Range(0, saleLines.Count).All(i => m.GetAppliedQty(i) == used[i])))
                {
                    matches.Add(match);
                }
                used = new int[saleLines.Count];
                advantage = new bool?[saleLines.Count];
            }

            if (promotion.Scaling && matches.Any())
            {
                matches = new List<PromotionMatch> { total };
            }

            if (matches.None() && promotion.CanSuggest)
            {
                var lacking = lists.Where(l => l.Lines.Sum(i => free[i]) < (l.List.MinHit ?? 0)).ToList();
                suggestions.AddRange((lacking.Any() ? lacking : lists)
                    .SelectMany(l => l.List.PromotionDetails.Where(d => !d.IsExcludeDetail && !d.SaleLineId.HasValue)
                        .Select(d => new Processor.SuggestCandidate(promotion, l.List.ListId, d.ItemId, d.ItemGroupId, d.ItemSubGroupId, d.ItemBrandId))));
            }

            return (matches, suggestions);
        }

        private static bool InList(SalePromotionList list, SaleLine saleLine, Dictionary<long, HashSet<int>> mapping)
        {
            return mapping.TryGetValue(Processor.GetKeyForPromotionList(list), out var saleLineIds) && saleLineIds.Any()
                ? saleLineIds.Contains(saleLine.SaleLineIndex)
                : list.PromotionDetails.Matches(saleLine);
        }

        // Takes the units still left from the lines of each list in turn, the first lines as many as they can give;
        // true with the units in used when a full application is found.
        private static bool Fill(SalePromotion promotion, List<(SalePromotionList List, List<int> Lines)> lists, int listIndex, int lineIndex, int inList, int left, int[] used, bool?[] advantage, int[] free)
        {
            if (listIndex == lists.Count)
            {
                return left == 0;
            }

            var (list, lines) = lists[listIndex];
            // a list that can no longer reach its MinHit fails the application at once (else every way of filling the lists before it is tried)
            if (lineIndex == 0 && lists.Skip(listIndex).Any(l => l.Lines.Sum(i => free[i] - used[i]) < (l.List.MinHit ?? 0)))
            {
                return false;
            }

            if (lineIndex == lines.Count)
            {
                return inList >= (list.MinHit ?? 0) && Fill(promotion, lists, listIndex + 1, 0, 0, left, used, advantage, free);
            }

            var line = lines[lineIndex];
            var canTake = advantage[line].HasValue && advantage[line] != list.IsAdvantage ? 0
                : Math.Min(Math.Min(free[line] - used[line], left - lists.Skip(listIndex + 1).Sum(l => l.List.MinHit ?? 0)), (list.MaxHit ?? promotion.ItemCount) - inList);
            var previous = advantage[line];
            for (int take = Math.Max(canTake, 0); take >= 0; take--)
            {
                used[line] += take;
                advantage[line] = take > 0 ? list.IsAdvantage : previous;
                if (Fill(promotion, lists, listIndex, lineIndex + 1, inList + take, left - take, used, advantage, free))
                {
                    return true;
                }
                used[line] -= take;
                advantage[line] = previous;
            }
            return false;
        }
    }
}
