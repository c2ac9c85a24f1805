/*
 * Computes promotion discounts for a sale and writes them onto a copy of it, and separately lists
 * promotion details a sale could still qualify for. Process filters the promotions by price line
 * and customer. ProcessInternal then deduplicates the promotions, merges sale lines and splits the
 * work into clusters of related promotions and lines. For each cluster it matches promotions,
 * expands matches into repeated applications, builds a pairwise combinability matrix, enumerates
 * compatible combinations, prices each one and keeps the one with the largest discount. Each
 * cluster's winner is written onto the prepared lines, whose details ApplyResultToSale hands back
 * to the sale's own lines, while Suggest reuses the preparation steps and applies nothing.
 */
using DiscountEngine.Core.Extensions;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alvono.Base.Utils;
using Alvono.Base.Extensions;

namespace DiscountEngine.Core
{
    public static class Processor
    {
        #region public classes
        /// <summary>
        /// Outcome of Process: the sale copy carrying the applied discounts, per-stage statistics,
        /// suggestions gathered during matching and the earned and burned point totals summed over
        /// all clusters.
        /// </summary>
        public class ProcessResult
        {
            public Sale Sale { get; private set; }
            public ProcessResultStats Stats { get; }
            public List<SuggestCandidate> Suggestions { get; set; }
            public decimal TotalEarnedPoints { get; set; }
            public decimal TotalBurnedPoints { get; set; }
            /// <summary>
            /// Not stored separately; it is read from the returned sale each time, so it reflects
            /// whatever discounts ApplyResultToSale left on that sale.
            /// </summary>
            public decimal TotalDiscount => Sale.TotalDiscount;
            public List<SaleAdditionalAction> RequiredActions { get; private set; }

            public ProcessResult(Sale sale, ProcessResultStats stats, List<SuggestCandidate> suggestions, decimal earnedPoints, decimal burnedPoints, List<SaleAdditionalAction> actions = null)
            {
                // A null actions argument becomes an empty list, so callers can enumerate
                // RequiredActions without a null check.
                RequiredActions = actions == null ? new List<SaleAdditionalAction>() : actions;
                this.Sale = sale;
                this.Stats = stats;
                this.Suggestions = suggestions;
                this.TotalEarnedPoints = earnedPoints;
                this.TotalBurnedPoints = burnedPoints;
            }
        }

        /// <summary>
        /// Filled by ProcessInternal from the values StopWatchHelper.GetElapsedMilliseconds
        /// reports. Preparation and cluster values are set once, while match, weighting, matrix,
        /// combine, grouping and benefit durations and counts are added up across every cluster.
        /// </summary>
        public class ProcessResultStats
        {
            public long PreparePromotionsDuration { get; set; }
            public long PrepareSaleLinesDuration { get; set; }
            public long ClusterDuration { get; set; }
            public long MatchDuration { get; set; }
            public long WeightCandidatesDuration { get; set; }
            public long CreateRelationMatrixDuration { get; set; }
            public long CombineCandidatesDuration { get; set; }
            public long ApplyBenefitDuration { get; set; }
            public long GroupCombinedCandidatesDuration { get; set; }

            public int PromotionCount { get; set; }
            public int SaleLineCount { get; set; }
            public int ClusterCount { get; set; }
            public int CandidateCount { get; set; }
            public int WeightedCandidateCount { get; set; }
            public int CombinedCandidateCount { get; set; }
            public int ApplicationCount { get; set; }
            public int GroupedCombinedCandidates { get; set; }
        }

        /// <summary>
        /// Outcome of Suggest: the read-only candidate list plus the timings of its three stages.
        /// </summary>
        public class SuggestResult
        {
            public SuggestResult(ReadOnlyCollection<SuggestCandidate> candidates, long preparePromotionsDuration, long prepareSaleLinesDuration, long calculationDuration)
            {
                this.Candidates = candidates;
                this.PreparePromotionsDuration = preparePromotionsDuration;
                this.PrepareSaleLinesDuration = prepareSaleLinesDuration;
                this.CalculationDuration = calculationDuration;
            }

            public ReadOnlyCollection<SuggestCandidate> Candidates { get; private set; }

            public long PreparePromotionsDuration { get; private set; }

            public long PrepareSaleLinesDuration { get; private set; }

            public long CalculationDuration { get; private set; }
        }

        /// <summary>
        /// One non-exclude detail of a promotion list that GetSuggestions proposes. Which of the
        /// item, group, subgroup and brand ids are set is copied straight from that detail.
        /// </summary>
        public class SuggestCandidate
        {
            public long? ItemId { get; private set; }
            public long? ItemGroupId { get; private set; }
            public long? ItemSubgroupId { get; private set; }
            public long? ItemBrandId { get; private set; }
            public long PromotionListId { get; private set; }
            public SalePromotion Promotion { get; private set; }

            public SuggestCandidate(SalePromotion promotion, long promotionListId, long? itemId, long? itemGroupId, long? itemSubgroupId, long? itemBrandId)
            {
                this.Promotion = promotion;
                this.PromotionListId = promotionListId;
                this.ItemId = itemId;
                this.ItemGroupId = itemGroupId;
                this.ItemSubgroupId = itemSubgroupId;
                this.ItemBrandId = itemBrandId;
            }
        }
        #endregion

        /// <summary>
        /// Entry point for applying promotions. Nulls are rejected first; price line filtering runs
        /// before customer filtering, and benefits are overridden only on the promotions that
        /// survive both filters. The sale lines are then ordered by price, highest first.
        /// </summary>
        public static ProcessResult Process(Sale sale, SaleDiscountSettings settings, DateTime now, params SalePromotion[] promotions)
        {
            ValidateInputsAndThrow(sale, settings, now, promotions);

            var promotionsToApply = promotions;
            promotionsToApply = FilterByPriceline(sale, promotionsToApply);
            promotionsToApply = FilterByCustomer(sale, promotionsToApply);
            // Writes BenefitAmount, BenefitItemCount and BenefitType onto the promotion objects
            // the caller passed in, so those instances keep the price line values after the call.
            promotionsToApply = SetBenefitsBasedOnPriceline(sale, promotionsToApply);
            return ProcessInternal(sale, settings, now, SaleLineOrdering.PriceDescending, promotionsToApply);
        }

        /// <summary>
        /// Suggest looks only at promotions with no triggers and filters them by date alone,
        /// without the IsActive, price line or customer checks that Process uses. The list-to-line
        /// mapping it builds tells GetSuggestions which promotion lists are already tied to
        /// specific sale lines.
        /// </summary>
        public static SuggestResult Suggest(Sale sale, SaleDiscountSettings settings, DateTime now, params SalePromotion[] promotions)
        {
            long preparePromotionsDuration;
            var preparedPromotions = StopWatchHelper.GetElapsedMilliseconds(out preparePromotionsDuration, () => PreparePromotionsForSuggestion(promotions.Where(promotion => promotion.PromotionTriggers.None()), sale, now));
            long prepareManualDiscountDuration;
            var preparedSaleLines = StopWatchHelper.GetElapsedMilliseconds(out prepareManualDiscountDuration, () => PrepareSaleLines(sale.SaleLines, preparedPromotions, SaleLineOrdering.PriceDescending));
            var mapping = PreparePromotionListToSaleLinesMappings(preparedPromotions, preparedSaleLines);

            long calculationDuration;
            return new SuggestResult(
                    new ReadOnlyCollection<SuggestCandidate>(StopWatchHelper.GetElapsedMilliseconds(out calculationDuration, () => GetSuggestions(preparedSaleLines, preparedPromotions, settings, now, mapping).ToList())),
                    preparePromotionsDuration,
                    prepareManualDiscountDuration,
                    calculationDuration);
        }

        #region Filters
        /// <summary>
        /// Keeps promotions with no CustomerId and those whose CustomerId equals the sale's
        /// customer. When the sale has no customer, customerId is null and every customer-specific
        /// promotion is dropped.
        /// </summary>
        private static SalePromotion[] FilterByCustomer(Sale sale, SalePromotion[] promotions)
        {
            int? customerId = sale.HasCustomer ? sale.Customer.Id : (int?)null;
            return promotions.Where(p => !p.CustomerId.HasValue || p.CustomerId == customerId).ToArray();
        }

        private static SalePromotion[] FilterByPriceline(Sale sale, SalePromotion[] promotions)
        {
            // Promotions without a PriceLineId apply to every price line; the others are kept only
            // when they name the sale's own price line.
            return promotions.Where(p => !p.PriceLineId.HasValue || p.PriceLineId == sale.PriceLineId).ToArray();
        }

        private static SalePromotion[] SetBenefitsBasedOnPriceline(Sale sale, SalePromotion[] promotions)
        {
            foreach (var promotion in promotions)
            {
                // The ?. leaves priceLine null when PromotionPriceLines is null, and
                // FirstOrDefault gives null when no entry names the sale's price line; in both
                // cases the promotion keeps its own benefit values.
                var priceLine = promotion.PromotionPriceLines?.Where(pl => pl.PriceLineId == sale.PriceLineId).FirstOrDefault();
                if (priceLine != null)
                {
                    promotion.BenefitAmount = priceLine.BenefitAmount;
                    promotion.BenefitItemCount = priceLine.BenefitItemCount;
                    promotion.BenefitType = priceLine.BenefitType;
                }
            }

            return promotions;
        }

        /// <summary>
        /// This is an iterator, so the null checks and the AllowDiscount check run only when the
        /// result is first enumerated, not when the method is called. For an item that disallows
        /// discounts the sequence is empty.
        /// </summary>
        public static IEnumerable<SalePromotion> GetApplicablePromotions(IEnumerable<SalePromotion> promotions, DiscountEngineSaleItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (promotions == null)
            {
                throw new ArgumentNullException(nameof(promotions));
            }

            if (!item.AllowDiscount)
            {
                yield break;
            }

            foreach (SalePromotion p in promotions)
            {
                // The item's tag ids are gathered into a new list for each promotion tested, and
                // every promotion accepted by PromotionFilters is yielded in its input order.
                if (PromotionFilters.IsPromotionAbblicableForItem(p, item, item.ItemGroupId, item.ItemSubGroupId, item.ItemBrandId, item.ItemTags.Select(t => t.TagId).ToList()))
                {
                    yield return p;
                }
            }
        }
        #endregion

        /// <summary>
        /// Yields suggestions lazily; Suggest forces the sequence with ToList inside the timed
        /// call, so the calculation duration covers the whole enumeration.
        /// </summary>
        private static IEnumerable<SuggestCandidate> GetSuggestions(List<SaleLine> saleLines, List<SalePromotion> promotions, SaleDiscountSettings settings, DateTime now, Dictionary<long, HashSet<int>> mapping)
        {
            foreach (var promotion in promotions)
            {
                // Keeps the promotion's lists whose mapping set is empty, meaning no detail of
                // that list is bound to a specific sale line in the current sale. Every list must
                // have a key in mapping, which holds when mapping was built from the same
                // promotions.
                var candidateSaleLines = promotion.PromotionsLists.Where(list => !mapping[GetKeyForPromotionList(list)].Any()).ToList();
                // A suggestion is made only when exactly one such list exists. With zero or
                // several lists the promotion yields nothing.
                if (candidateSaleLines.Count == 1)
                {
                    var list = candidateSaleLines[0];
                    foreach (SalePromotionDetail promotionDetail in list.PromotionDetails)
                    {
                        if (!promotionDetail.IsExcludeDetail)
                        {
                            yield return new SuggestCandidate(promotion, list.ListId, promotionDetail.ItemId, promotionDetail.ItemGroupId, promotionDetail.ItemSubGroupId, promotionDetail.ItemBrandId);
                        }
                    }
                }
            }
        }

        #region private methods
        /// <summary>
        /// Once more than this many matches share one promotion, CreateRelationMatrix marks every
        /// pair of them as Always. Such pairs no longer cause CombineCandidates to branch, which
        /// keeps the number of combinations from multiplying for promotions matched many times.
        /// </summary>
        private const int PROMOTION_EXPLOSION_TRIGGERSIZE = 20;

        /// <summary>
        /// Builds a square matrix over the weighted matches that says, for each ordered pair,
        /// whether the two can be in one combination. Cells start as Sometimes, and only cells that
        /// reach one of the explicit cases below are changed. CombineCandidates reads the matrix to
        /// decide when to keep a branch without a candidate.
        /// </summary>
        private static Matrix<MatchesAreCombinable> CreateRelationMatrix(IList<PromotionMatch> matches, IList<SaleLine> saleLines, SaleDiscountSettings SaleDiscountSettings, IList<SalePromotion> promotions)
        {
            int matchCount = matches.Count;
            var relationMatrix = new Matrix<MatchesAreCombinable>(matchCount, matchCount, MatchesAreCombinable.Sometimes);
            for (int i = 0; i < matchCount; i++)
            {
                var arrowI = matches[i];
                // Counts how many weighted matches carry the same promotion as match i;
                // WeightCandidates can repeat one match many times, so this count can be large.
                var timesPromotedMatches = matches.Count(m => m.PromotionId == arrowI.PromotionId);
                for (int j = 0; j < matchCount; j++)
                {
                    if (i == j)
                    {
                        // A match is never combinable with its own position.
                        relationMatrix.Set(MatchesAreCombinable.Never, i, j);
                        continue;
                    }

                    var arrowJ = matches[j];

                    if (arrowI.PromotionId == arrowJ.PromotionId && timesPromotedMatches > PROMOTION_EXPLOSION_TRIGGERSIZE)
                    {
                        //if over x times the same promotion matches... just make it so that all produce combinations.
                        relationMatrix.Set(MatchesAreCombinable.Always, i, j);
                        continue;
                    }

                    //same object
                    if (arrowI == arrowJ)
                    {
                        // WeightCandidates repeats the same match object for each possible
                        // application, so different positions can hold one reference; such copies
                        // are always combinable with each other.
                        relationMatrix.Set(MatchesAreCombinable.Always, i, j);
                        continue;
                    }

                    // True when the settings allow match i's promotion type on top of match j's
                    // promotion type.
                    var typeAllowed = SaleDiscountSettings.PromotionTypeIsAllowedOn(arrowJ.PromotionType).Contains(arrowI.PromotionType);

                    //for some edge cases we should omit the following check.
                    var promo = promotions.FirstOrDefault(p => p.PromotionId == arrowI.PromotionId);
                    // For two matches of the same promotion that needs items (ItemCount not zero)
                    // and has at least one trigger that is not MultiUse, the cell is left at
                    // Sometimes, so combinations are formed both with and without the second
                    // match.
                    if (arrowI.PromotionId == arrowJ.PromotionId && promo.ItemCount != 0 && promo.PromotionTriggers.Any(t => !t.MultiUse))
                    {
                        continue;
                    }

                    // Despite its name, hasShareOfSaleLines stays true only when no sale line has
                    // applied quantity from both matches; any line used by both sets it to false.
                    bool hasShareOfSaleLines = true;
                    bool cannotCombineOnSameLines = false;
                    for (int l = 0; l < saleLines.Count; l++)
                    {
                        var saleLine = saleLines[l];
                        if (arrowI.GetAppliedQty(l) > 0 && arrowJ.GetAppliedQty(l) > 0)
                        {
                            hasShareOfSaleLines = false;
                        }

                        // Only when stacking is not allowed: if the two matches together need more
                        // units of a line than it holds, they cannot coexist. For a line with Qty
                        // 3 where both matches use 2 units, 2 + 2 = 4 exceeds 3, so the pair
                        // becomes Never.
                        if (!typeAllowed && arrowI.GetAppliedQty(l) + arrowJ.GetAppliedQty(l) > saleLine.Qty)
                        {
                            cannotCombineOnSameLines = true;
                        }
                    }

                    if (hasShareOfSaleLines)
                    {
                        // Matches touching disjoint lines are Unrelated. Overlapping matches that
                        // fit the line quantities become Always when the type may stack and
                        // otherwise stay Sometimes.
                        relationMatrix.Set(MatchesAreCombinable.Unrelated, i, j);
                    }
                    else if (cannotCombineOnSameLines)
                    {
                        relationMatrix.Set(MatchesAreCombinable.Never, i, j);
                    }
                    else if (typeAllowed)
                    {
                        relationMatrix.Set(MatchesAreCombinable.Always, i, j);
                    }
                }
            }

            return relationMatrix;
        }

        /// <summary>
        /// Expands each match into as many copies as it could be applied to the cluster's lines. A
        /// Scaling promotion gets exactly one copy. Otherwise the count is the smallest whole
        /// number of times each used line's quantity covers the units the match needs.
        /// </summary>
        private static List<PromotionMatch> WeightCandidates(List<PromotionMatch> candidates, List<SaleLine> saleLines, Dictionary<long, SalePromotion> promotionMap)
        {
            var result = new List<PromotionMatch>();
            foreach (var candidate in candidates)
            {
                var promotion = promotionMap[candidate.PromotionId];
                var maxApplicationCount = promotion.Scaling ? 1 : int.MaxValue;
                if (!promotion.Scaling)
                {
                    // The match's _lines are indexed the same way as the cluster's sale lines, so
                    // position i in one refers to position i in the other.
                    for (int i = 0; i < candidate._lines.Count; i++)
                    {
                        var line = candidate._lines[i];
                        var saleLine = saleLines[i];
                        if (line.UsedQty != 0)
                        {
                            // The cast to int drops the fraction. With lines of Qty 6 and 4 using
                            // 2 and 1 units, the ratios are 3 and 4, so the match is repeated 3
                            // times; a Qty of 5 using 2 units gives 2.5, which becomes 2.
                            var maxApplicationForLine = saleLine.Qty / line.UsedQty;
                            if ((int)maxApplicationForLine < maxApplicationCount)
                            {
                                maxApplicationCount = (int)maxApplicationForLine;
                            }
                        }
                    }
                }

                // Each repeat is the same PromotionMatch reference, not a new object, which is
                // what the reference check in CreateRelationMatrix relies on.
                result.AddRange(Enumerable.Range(0, maxApplicationCount)
                      .Select(i => candidate)
                      .ToList());
            }

            for (int i = 0; i < result.Count; i++)
            {
                result[i].Index = i;
            }

            return result;
        }

        /// <summary>
        /// Prices every combination on its own and returns one PromotionApplication per
        /// combination, in the same order. Within a combination each match is applied against the
        /// running result, so later benefits see the discounts already granted.
        /// </summary>
        private static List<PromotionApplication> ApplyBenefits(List<PromotionMatchCombination> combinedCandidates, Dictionary<long, SalePromotion> promotionMap, List<SaleLine> saleLines, List<SaleTrigger> triggers, SaleDiscountSettings settings, SaleDiscountEngineCard card)
        {
            // Ticket amount promotions are those that need no items (ItemCount 0) and grant a
            // fixed amount; their matches are handled as one.
            var ticketAmountPromotions = promotionMap.Values.Where(p => p.ItemCount == 0 && p.BenefitType == BenefitTypes.Amount).ToList();

            var resultApplications = new List<PromotionApplication>(combinedCandidates.Count);

            foreach (var combinedCandidate in combinedCandidates)
            {
                var result = new PromotionApplication(saleLines);
                var matches = combinedCandidate._matches.ToList();
                // merge all additional promotion triggers applicable apart from the first one ticket promotions 
                foreach (var ticketAmountDiscount in ticketAmountPromotions)
                {
                    // Within one combination all matches of a ticket amount promotion are folded
                    // into a single merged match that replaces them. A merged match is added for
                    // every such promotion in the cluster, even when the combination held none of
                    // its matches.
                    var ticketAmountMatches = combinedCandidate._matches.Where(m => m.PromotionId == ticketAmountDiscount.PromotionId);
                    var mergedMatch = new PromotionMatch(saleLines.Count, ticketAmountDiscount.PromotionId, ticketAmountDiscount.PromotionType);
                    foreach (var ticketAmountMatch in ticketAmountMatches)
                    {
                        mergedMatch = mergedMatch.Merge(ticketAmountMatch);
                        matches.Remove(ticketAmountMatch);
                    }
                    matches.Add(mergedMatch);
                }

                // Percentage benefits are applied first, then ForAmount benefits, then every other
                // type.
                Func<BenefitTypes, int> orderingFunc = (type) =>
                {
                    if (type == BenefitTypes.Perc) return 1;
                    if (type == BenefitTypes.ForAmount) return 2;
                    return 3;
                };

                // OrderBy on the ApplyLast flag puts false before true, so promotions marked
                // ApplyLast come after all others whatever their benefit type; the benefit type
                // order only breaks ties within each group.
                var sortedMatches = matches.Select(match => new { Match = match, Promotion = promotionMap[match.PromotionId] })
                    .OrderBy(m => m.Promotion.ApplyLast)
                    .ThenBy(m => orderingFunc(m.Promotion.BenefitType));

                foreach (var match in sortedMatches)
                {
                    var application = BenefitApplier.Apply(match.Promotion, match.Match, saleLines, settings.PromotionTypeIsAllowedOn(match.Promotion.PromotionType), settings.DiscountOnDiscountMode, result, card);

                    // An application that grants neither a discount nor earned points is dropped,
                    // so its triggers are not recorded and it does not enter the running result.
                    if (application.TotalDiscount != 0 || application.EarnedPoints != 0)
                    {
                        application = HandleSplitDiscount(match.Match, match.Promotion, application, saleLines, result, settings.PromotionTypeIsAllowedOn(match.Promotion.PromotionType), settings.DiscountOnDiscountMode);
                        ApplyTriggers(triggers, match.Promotion, application, card);
                        result = result.Merge(application);
                    }
                }

                resultApplications.Add(result);
            }

            return resultApplications;
        }

        /// <summary>
        /// For promotions flagged SplitDiscount the discount already computed is applied again as a
        /// fixed amount spread over the promotion's items. The promotion is copied first, so the
        /// original promotion object keeps its benefit settings, and the second apply is made
        /// without a card.
        /// </summary>
        private static PromotionApplication HandleSplitDiscount(PromotionMatch match, SalePromotion promotion, PromotionApplication application, List<SaleLine> saleLines, PromotionApplication globalApplication, HashSet<int> allowedDiscountTypes, DiscountOnDiscountModes discountOnDiscountMode)
        {
            if (promotion.SplitDiscount)
            {
                var total = BenefitApplier.GetTotalAmountForLinesInMatch(match, saleLines);
                //This will only split half the total amount, so two promotions in a combination should be the intention.
                promotion = promotion.Copy().With(p =>
                {
                    //The split discounts are intented as cheapest item discounts by now.
                    p.BenefitType = BenefitTypes.Amount;
                    // The new fixed amount equals the discount of the first application, and
                    // BenefitItemCount is set to the promotion's own ItemCount.
                    p.BenefitAmount = application.TotalDiscount;
                    p.BenefitItemCount = p.ItemCount;
                });
                return BenefitApplier.Apply(promotion, match, saleLines, allowedDiscountTypes, discountOnDiscountMode, globalApplication, null);
            }

            return application;
        }

        private static string FormatBenefit(SalePromotion promotion)
        {
            return $"{(int)promotion.BenefitType}&{promotion.BenefitItemCount}&{promotion.BenefitAmount}";
        }

        private static List<PromotionMatchCombination> GroupCombinedCandidates(List<PromotionMatchCombination> combinedCandidates, Dictionary<long, SalePromotion> promotionMap, List<PromotionMatch> candidates)
        {
            return combinedCandidates;
        }

        /// <summary>
        /// Runs the whole pipeline. Preparation and clustering happen once, each cluster is solved
        /// independently through match, weight, matrix, combine and apply, and every cluster's best
        /// application is written onto its lines before the result is built from the prepared
        /// lines.
        /// </summary>
        private static ProcessResult ProcessInternal(Sale sale, SaleDiscountSettings settings, DateTime now, SaleLineOrdering saleLineOrdering, params SalePromotion[] promotions)
        {
            long preparePromotionsDuration;
            var preparedPromotions = StopWatchHelper.GetElapsedMilliseconds(out preparePromotionsDuration, () => PreparePromotions(promotions, sale, now));
            long prepareManualDiscountDuration;
            var preparedSaleLines = StopWatchHelper.GetElapsedMilliseconds(out prepareManualDiscountDuration, () => PrepareSaleLines(sale.SaleLines, preparedPromotions, saleLineOrdering));
            long clusterDuration;
            // A promotion and a sale line are related when any detail list of the promotion
            // matches the line; Clusterer groups related promotions and lines using this test.
            var clusters = StopWatchHelper.GetElapsedMilliseconds(out clusterDuration, () => Clusterer.Cluster(preparedPromotions, preparedSaleLines, (promotion, saleLine) => promotion.PromotionsLists.Any(l => l.PromotionDetails.Matches(saleLine)), ClusteringType.RemoveHalfEmpty));
            // The mapping is built from all prepared promotions and lines, not per cluster, and is
            // passed to the matcher for every cluster.
            var mapping = PreparePromotionListToSaleLinesMappings(preparedPromotions, preparedSaleLines);
            var stats = new ProcessResultStats
            {
                ClusterDuration = clusterDuration,
                PreparePromotionsDuration = preparePromotionsDuration,
                PrepareSaleLinesDuration = prepareManualDiscountDuration,
                PromotionCount = preparedPromotions.Count(),
                SaleLineCount = preparedSaleLines.Count(),
                ClusterCount = clusters.Count()
            };
            var resultSuggestions = new List<SuggestCandidate>();
            decimal totalEarnedPoints = 0.0m, totalBurnedPoints = 0.0m;
            List<SaleAdditionalAction> requiredActions = new List<SaleAdditionalAction>();
            foreach (var cluster in clusters)
            {
                var candidates = new List<PromotionMatch>();
                // ToDictionary throws ArgumentException if two promotions in one cluster share a
                // PromotionId.
                var promotionMap = cluster.First.ToDictionary(p => p.PromotionId, p => p);
                foreach (var promotion in cluster.First)
                {
                    var allowedTypes = settings.PromotionTypeIsAllowedOn(promotion.PromotionType);
                    long matchDuration;
                    // Each promotion is matched against only the cluster's lines, starting from an
                    // empty match sized to those lines. Only matches flagged Applied become
                    // candidates, but all suggestions from the matcher are kept.
                    var matchResult = StopWatchHelper.GetElapsedMilliseconds(out matchDuration, () => PromotionMatcher.Match(promotion, cluster.Second, sale.Triggers, new PromotionMatch(cluster.Second.Count, promotion.PromotionId, promotion.PromotionType), mapping, allowedTypes, sale.Card));
                    stats.MatchDuration += matchDuration;
                    candidates.AddRange(matchResult.Matches.Where(r => r.Applied).ToList());
                    resultSuggestions.AddRange(matchResult.Suggestions.ToList());
                }

                long weightCandidatesDuration;
                var weightedCandidates = StopWatchHelper.GetElapsedMilliseconds(out weightCandidatesDuration, () => WeightCandidates(candidates, cluster.Second, promotionMap));

                long createRelationMatrixDuration;
                // The matrix is built after weighting because it is indexed by the positions of
                // the weighted, repeated matches.
                var matrix = StopWatchHelper.GetElapsedMilliseconds(out createRelationMatrixDuration, () => CreateRelationMatrix(weightedCandidates, cluster.Second, settings, preparedPromotions));

                long combineCandidatesDuration;
                var combinedCandidates = StopWatchHelper.GetElapsedMilliseconds(out combineCandidatesDuration, () => CombineCandidates(weightedCandidates, cluster.Second, sale.Triggers.ToList(), promotionMap, settings, matrix, sale.Card)
                        .ToList());

                long groupCombinedCandidatesduration;
                var groupedCombinedCandidates = StopWatchHelper.GetElapsedMilliseconds(out groupCombinedCandidatesduration, () => GroupCombinedCandidates(combinedCandidates, promotionMap, weightedCandidates));

                long applyBenefitDuration;
                var applications = StopWatchHelper.GetElapsedMilliseconds(out applyBenefitDuration, () => ApplyBenefits(groupedCombinedCandidates, promotionMap, cluster.Second, sale.Triggers.ToList(), settings, sale.Card));

                if (applications.Any())
                {
                    // Keeps the application with the highest TotalDiscount, starting from an empty
                    // application over the cluster's lines. Points are taken from that winner
                    // only, so points of combinations that lost on discount are not counted.
                    var aggregatedApplication = applications.Aggregate(new PromotionApplication(cluster.Second), MaximizeDiscountAggregator);
                    totalEarnedPoints += aggregatedApplication.EarnedPoints;
                    totalBurnedPoints += aggregatedApplication.BurnedPoints;
                    // Writes the winning details onto the cluster's lines before the next cluster
                    // is processed.
                    ApplyPromotionApplication(aggregatedApplication, cluster.Second);
                }

                stats.CandidateCount += candidates.Count;
                stats.WeightCandidatesDuration += weightCandidatesDuration;
                stats.WeightedCandidateCount += weightedCandidates.Count;
                stats.CreateRelationMatrixDuration += createRelationMatrixDuration;
                stats.CombineCandidatesDuration += combineCandidatesDuration;
                stats.CombinedCandidateCount += combinedCandidates.Count();
                stats.ApplicationCount += applications.Count();
                stats.ApplyBenefitDuration += applyBenefitDuration;
                stats.GroupCombinedCandidatesDuration += groupCombinedCandidatesduration;
                stats.GroupedCombinedCandidates += groupedCombinedCandidates.Count;
            }

            // ApplyResultToSale works on sale.Copy(), so the sale object returned is not the one
            // passed in.
            return new ProcessResult(ApplyResultToSale(sale.Copy(), preparedSaleLines), stats, resultSuggestions, totalEarnedPoints, totalBurnedPoints, requiredActions);
        }

        /// <summary>
        /// Empties the discount list of every detail on the line and returns the same line, so it
        /// can be used inside a Select; PrepareSaleLines calls it on copies.
        /// </summary>
        private static SaleLine ClearLineDiscounts(SaleLine saleLine)
        {
            foreach (var detail in saleLine.SaleLineDetails)
            {
                detail.SaleLineDiscounts.Clear();
            }
            return saleLine;
        }

        /// <summary>
        /// Result row of AggregateAppliedSaleLines: one item and price pair with the details of
        /// every line sharing them.
        /// </summary>
        public class SaleLineDetailsHelper
        {
            public long ItemId { get; private set; }
            public decimal Price { get; private set; }
            public List<SaleLineDetail> SaleLineDetails { get; private set; }

            public SaleLineDetailsHelper(long itemId, decimal price, List<SaleLineDetail> saleLineDetails)
            {
                ItemId = itemId;
                Price = price;
                SaleLineDetails = saleLineDetails;
            }
        }

        /// <summary>
        /// Groups lines by ItemId and Price and concatenates their details in line order. For two
        /// lines of the same item at the same price holding 2 and 3 details, one helper with 5
        /// details results.
        /// </summary>
        public static List<SaleLineDetailsHelper> AggregateAppliedSaleLines(List<SaleLine> applied)
        {
            var helper = applied.GroupBy(s => new
            {
                s.ItemId,
                s.Price
            })
                    .Select(s => new SaleLineDetailsHelper(s.Key.ItemId, s.Key.Price, s.Aggregate(new List<SaleLineDetail>(), (acc, line) => acc.With(a => a.AddRange(line.SaleLineDetails)))))
                    .ToList();
            return helper;
        }

        /// <summary>
        /// Hands the details of each prepared line back to the sale's own lines. Each target line
        /// takes as many details as its Qty, continuing from where the previous target line
        /// stopped.
        /// </summary>
        private static Sale ApplyResultToSale(Sale sale, List<SaleLine> applied)
        {
            var lineDetailHelpers = AggregateAppliedSaleLines(applied);

            foreach (var saleLine in applied)
            {
                var count = 0;
                // Indexes below 10000 mark lines copied one to one from the sale (the manual
                // discount lines); merged lines from PrepareSaleLines get indexes at least 10000
                // above the largest original index, which keeps them above this threshold as long
                // as original indexes are not negative.
                if (saleLine.SaleLineIndex < 10000)
                {
                    foreach (var line in sale.SaleLines.Where(l => l.ItemId == saleLine.ItemId && l.Price == saleLine.Price && l.SaleLineIndex == saleLine.SaleLineIndex))
                    {
                        line.SaleLineDetails.Clear();
                        // Takes the slice from count to count + Qty of the prepared line's details
                        // and skips positions past the end. For a prepared line with 5 details and
                        // target lines of Qty 2 and 3, the first gets details 0 and 1 and the
                        // second gets 2, 3 and 4.
                        for (int i = count; i < count + line.Qty; i++)
                        {
                            if (saleLine.SaleLineDetails.Count() - 1 >= i)
                            {
                                var litIl = saleLine.SaleLineDetails.ElementAt(i);
                                line.SaleLineDetails.Add(litIl);
                            }
                        }
                        count += (int)line.Qty;
                    }
                }
                else
                {
                    // A merged line is spread over every sale line with the same item and price
                    // that is discountable, not weighed, and not itself one of the separately
                    // prepared lines, which mirrors the filter in PrepareSaleLines.
                    foreach (var line in sale.SaleLines.Where(l => l.ItemId == saleLine.ItemId && l.Price == saleLine.Price && l.AllowDiscount && !l.AskWeight && !applied.Any(a => a.SaleLineIndex == l.SaleLineIndex)))
                    {
                        line.SaleLineDetails.Clear();
                        for (int i = count; i < count + line.Qty; i++)
                        {
                            if (saleLine.SaleLineDetails.Count() - 1 >= i)
                            {
                                var litIl = saleLine.SaleLineDetails.ElementAt(i);
                                line.SaleLineDetails.Add(litIl);
                            }
                        }
                        count += (int)line.Qty;
                    }
                }
            }

            return sale;
        }

        /// <summary>
        /// Enumerates combinations by walking the weighted matches in order, starting from one
        /// empty combination. Each combination that accepts a match takes it, and when that match
        /// conflicts with a later one a copy without it is kept as well, so both branches can
        /// continue.
        /// </summary>
        private static IEnumerable<PromotionMatchCombination> CombineCandidates(List<PromotionMatch> candidates, List<SaleLine> saleLines, List<SaleTrigger> saleTriggers, Dictionary<long, SalePromotion> promotionMap, SaleDiscountSettings SaleDiscountSettings, Matrix<MatchesAreCombinable> matrix, SaleDiscountEngineCard card = null)
        {
            var combinedPromotionMatches = new List<PromotionMatchCombination>
            {
                new PromotionMatchCombination(saleLines)
            };

            for (int i = 0; i < candidates.Count; i++)
            {
                var newCandidate = candidates[i];
                var allowedTypes = SaleDiscountSettings.PromotionTypeIsAllowedOn(newCandidate.PromotionType);

                var newPartialPromotions = new List<PromotionMatchCombination>();

                foreach (var knownPartial in combinedPromotionMatches)
                {
                    var promotion = promotionMap[newCandidate.PromotionId];
                    // CanAdd decides whether this combination can still take the match given
                    // allowed types, triggers and card; combinations that refuse it are carried on
                    // unchanged.
                    if (knownPartial.CanAdd(newCandidate, allowedTypes, promotion, saleTriggers, card))
                    {
                        // Looks at the matrix entries between candidate i and the candidates after
                        // it, as the arguments i, i, i + 1 and Count - 1 select. A Never or
                        // Sometimes entry there means taking candidate i could block a later one.
                        if (matrix.Any(i, i, i + 1, candidates.Count - 1, relation => relation == MatchesAreCombinable.Never || relation == MatchesAreCombinable.Sometimes))
                        {
                            // The copy is taken before Add, so it holds the combination without
                            // candidate i.
                            newPartialPromotions.Add(knownPartial.Replicate());
                        }

                        knownPartial.Add(newCandidate, promotion, saleTriggers, allowedTypes, card);
                    }
                }

                // New branches are appended after the inner loop; adding them during the foreach
                // would make List enumeration throw InvalidOperationException, and it also keeps
                // them from being offered the same candidate again.
                combinedPromotionMatches.AddRange(newPartialPromotions);
            }

            return combinedPromotionMatches;
        }

        private static void ValidateInputsAndThrow(Sale sale, SaleDiscountSettings settings, DateTime now, params SalePromotion[] promotions)
        {
            // The one exception covers a null sale, settings, promotion array or any null entry in
            // that array.
            if (sale == null || settings == null || promotions == null || promotions.Any(p => p == null))
                throw new ArgumentNullException("Nulls are not welcome in this API");
        }

        /// <summary>
        /// Packs a promotion id and a list id into one key. For PromotionId 12 and ListId 3 the key
        /// is 12 * 10000 + 3 = 120003; this keeps pairs apart while ListId stays below 10000.
        /// </summary>
        public static long GetKeyForPromotionList(SalePromotionList promotionList) => promotionList.PromotionId * 10000 + promotionList.ListId;
        /// <summary>
        /// Maps each promotion list to the indexes of sale lines that its line-bound details (those
        /// with a SaleLineId) match. Lists without such details map to an empty set, and
        /// ToDictionary throws ArgumentException if two lists produce the same key.
        /// </summary>
        private static Dictionary<long, HashSet<int>> PreparePromotionListToSaleLinesMappings(IEnumerable<SalePromotion> promotions, IEnumerable<SaleLine> saleLines)
        {
            return promotions
                .SelectMany(p => p.PromotionsLists)
                .ToDictionary(pl => GetKeyForPromotionList(pl), pl => pl.PromotionDetails.Where(d => d.SaleLineId.HasValue)
                .Aggregate(new HashSet<int>(), (set, d) => set.With(s => s.AddRange(d.GetMatchingSaleLines(saleLines).Select(sl => sl.SaleLineIndex)))));
        }

        /// <summary>
        /// Keeps only discountable, non-weighed lines. Lines targeted by a line-bound promotion
        /// detail are copied one to one with their discounts cleared; all others are merged into
        /// one line per identical item, price, group, subgroup, brand, discount flag and tag set.
        /// </summary>
        private static List<SaleLine> PrepareSaleLines(IEnumerable<SaleLine> saleLines, IEnumerable<SalePromotion> promotions, SaleLineOrdering saleLineOrdering)
        {
            // Merged lines get fresh indexes above every original one. With original indexes 0, 1
            // and 2, maxId is 2 + 10000 = 10002, and the first two groups get 10003 and 10004.
            var maxId = (saleLines.Any() ? saleLines.Max(saleLine => saleLine.SaleLineIndex) : 0) + 10000;
            saleLines = saleLines.Where(sl => sl.AllowDiscount && !sl.AskWeight).ToList();
            var manualDiscountSaleLinesCopy = saleLines.Where(saleLine => ManualDiscountApplies(saleLine, promotions))
                .Select(s => ClearLineDiscounts(s.Copy()))
                .ToList();

            // Tag ids are sorted before joining so tag order does not split groups, and a missing
            // brand is grouped as -1. Each merged line sums the group's quantities and has its tag
            // list parsed back from the joined string.
            var result = saleLines.Where(saleLine => !ManualDiscountApplies(saleLine, promotions))
                    .GroupBy(saleLine => new
                    {
                        saleLine.ItemId,
                        saleLine.Price,
                        saleLine.ItemGroupId,
                        saleLine.ItemSubGroupId,
                        BrandId = saleLine.ItemBrandId ?? -1,
                        saleLine.AllowDiscount,
                        ItemTagIds = string.Join(",", saleLine.ItemTagIds.OrderBy(i => i).Select(i => i.ToString()).ToArray())
                    })
                    .Select((grp, index) => new SaleLine(grp.Key.ItemId, grp.Key.ItemGroupId, grp.Key.ItemSubGroupId, grp.Key.BrandId, grp.Sum(l => l.Qty), grp.Key.Price, maxId + index + 1, grp.Key.AllowDiscount,
                    !string.IsNullOrEmpty(grp.Key.ItemTagIds) ? grp.Key.ItemTagIds.Split(',').Select(s => Convert.ToInt64(s)).OrderBy(s => s).ToList() : new List<long>(), 0m, 0, false))
                    .Union(manualDiscountSaleLinesCopy);

            return result.ToList();
        }

        private static bool ManualDiscountApplies(SaleLine saleLine, IEnumerable<SalePromotion> promotions)
        {
            // A line counts as manually discounted when any detail of any promotion list names its
            // SaleLineIndex in SaleLineId.
            return promotions.Any(p => p.PromotionsLists.Any(pl => pl.PromotionDetails.Any(d => d.SaleLineId == saleLine.SaleLineIndex)));
        }

        //preparing for performance
        private static List<SalePromotion> PreparePromotions(IEnumerable<SalePromotion> promotions, Sale sale, DateTime now)
        {
            // Keeps active promotions valid at now that pass ApplicableFor, then collapses
            // promotions with identical structure and keeps the one with the largest
            // BenefitAmount. Two promotions differing only in ids and an amount of 5 versus 10
            // leave just the one worth 10.
            return promotions
                    .Where(s => s.IsActive)
                    .Where(ValidDateTime(now))
                    .ApplicableFor(sale)
                    .GroupBy(promotion => PromotionGroupingKey(promotion))
                    .Select(grp => grp.OrderByDescending(p => p.BenefitAmount).FirstOrDefault()).ToList();
        }

        private static List<SalePromotion> PreparePromotionsForSuggestion(IEnumerable<SalePromotion> promotions, Sale sale, DateTime now)
        {
            // Only the date and time window is checked here.
            return promotions
                    .Where(ValidDateTime(now)).ToList();
        }

        private static object PromotionGroupingKey(SalePromotion promotion)
        {
            // The ticket amount promotions keep their own id in the key, so they never collapse
            // with each other; every other promotion uses 0 there. Lists are copied with
            // PromotionId and ListId set to 0 before serializing, so those ids alone do not keep
            // otherwise identical promotions apart.
            return new
            {
                PromotionId = promotion.ItemCount == 0 && promotion.BenefitType == BenefitTypes.Amount ? promotion.PromotionId : 0L,
                promotion.BenefitItemCount,
                promotion.BenefitType,
                promotion.ItemCount,
                promotion.MixLevel,
                promotion.PromotionType,
                Triggers = promotion.PromotionTriggers.Serialize(),
                Promotionslists = promotion.PromotionsLists.Select(pl => pl.Copy().With(p => p.PromotionId = 0, p => p.ListId = 0)).Serialize()
            };
        }

        /// <summary>
        /// Does nothing when there is no application or it was not applied. Otherwise line i
        /// receives the details the application holds for position i, so the application must have
        /// been built over the same lines in the same order.
        /// </summary>
        private static void ApplyPromotionApplication(PromotionApplication promotionApplication, IEnumerable<SaleLine> saleLines)
        {
            if (promotionApplication == null) return;
            if (!promotionApplication.Applied) return;
            for (int i = 0; i < saleLines.Count(); i++)
            {
                var saleLineDetails = promotionApplication.GetDetails(i);
                saleLines.ElementAt(i).SetSaleLineDetails(saleLineDetails);
            }
        }

        /// <summary>
        /// Start and End are compared by date only and both are inclusive, as are StartTime and
        /// EndTime. With 09:00 to 17:00 a promotion passes at 17:00 but not at 17:01, and a window
        /// whose StartTime is later than its EndTime never passes.
        /// </summary>
        private static Func<SalePromotion, bool> ValidDateTime(DateTime now)
        {
            return promotion => promotion.Start.Date <= now.Date &&
                     (!promotion.End.HasValue || promotion.End.Value.Date >= now.Date) &&
                     (!promotion.DayOfWeek.HasValue || promotion.DayOfWeek.Value == now.DayOfWeek) &&
                     (!promotion.StartTime.HasValue || promotion.StartTime <= now.TimeOfDay) &&
                     (!promotion.EndTime.HasValue || promotion.EndTime >= now.TimeOfDay);
        }

        private static IEnumerable<PromotionApplication> ApplyManualDiscount(SalePromotion promotion, IEnumerable<SaleLine> saleLines, PromotionApplication state, HashSet<int> allowedTypes, DiscountOnDiscountModes discountOnDiscountMode)
        {
            if (saleLines.Any(sl => sl.SaleLineDetails.Any(d => d.SaleLineDiscounts.Any(dd => dd.PromotionId == promotion.PromotionId))))
            {
                return Enumerable.Empty<PromotionApplication>();
            }

            var saleLineId = promotion.PromotionsLists.FirstOrDefault().PromotionDetails.FirstOrDefault().SaleLineId;
            for (int i = 0; i < saleLines.Count(); i++)
            {
                var saleLine = saleLines.ElementAt(i);
                if (saleLine.SaleLineIndex == saleLineId)
                {
                    var remainingQty = saleLine.Qty - state.GetAppliedQty(i, allowedTypes);
                    if (remainingQty > 0)
                    {
                        var application = new PromotionApplication(saleLines);
                        application.AddAppliedQty(i, remainingQty, promotion.PromotionType);
                        if (application.TotalDiscount != 0)
                        {
                            return new List<PromotionApplication> { application };
                        }
                    }
                    return Enumerable.Empty<PromotionApplication>();
                }
            }
            return Enumerable.Empty<PromotionApplication>();
        }

        private static void ApplyTriggers(IEnumerable<SaleTrigger> saleTriggers, SalePromotion promotion, PromotionApplication application, SaleDiscountEngineCard card = null)
        {
            // Records on the application every sale trigger that PromotionFilters reports as used
            // by this promotion, given the card.
            foreach (var st in PromotionFilters.GetAppliedTriggers(saleTriggers, promotion, card))
            {
                application.triggers.Add(st);
            }
        }

        /// <summary>
        /// Passed to Aggregate in ProcessInternal. On equal discounts the later application wins
        /// because of the &gt;= comparison.
        /// </summary>
        private static PromotionApplication MaximizeDiscountAggregator(PromotionApplication maximized, PromotionApplication subResult)
        {
            if (subResult.TotalDiscount >= maximized.TotalDiscount)
            {
                return subResult;
            }

            return maximized;
        }
        #endregion
    }
}
