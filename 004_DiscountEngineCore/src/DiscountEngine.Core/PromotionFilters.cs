/*
 * Decides which promotions can apply to a sale or to a single item, and which sale triggers
 * satisfy a promotion. A promotion qualifies for a sale when all its triggers are satisfied and at
 * least one of its item lists targets something in the sale. Item matching compares promotion
 * details with the item, group, subgroup, brand and tag ids taken from the sale lines. Trigger
 * checks go through IsBarcodeValid. They can also consult a PromotionMatchCombination, so that
 * non-multi-use triggers it has already consumed are blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core.Extensions;

namespace DiscountEngine.Core
{
    public static class PromotionFilters
    {
        /// <summary>
        /// The projections are lazy and rerun for each promotion; ToArray runs the filter once so
        /// callers get a fixed result. No combination is passed, so consumed triggers are ignored
        /// here, and a promotion with BenefitItemCount 0 counts as applying to all.
        /// </summary>
        public static IEnumerable<SalePromotion> PromotionsApplicableForSale(IEnumerable<SalePromotion> promotions,
            Sale sale)
        {
            var itemIds = sale.SaleLines.Select(s => s.ItemId);
            var itemGroupIds = sale.SaleLines.Select(s => (long)s.ItemGroupId);
            var itemSubGroupIds = sale.SaleLines.Select(s => (long)s.ItemSubGroupId);
            // Lines without a brand are skipped instead of adding a placeholder id.
            var brandIds = sale.SaleLines.Where(s => s.ItemBrandId != null).Select(s => (long)s.ItemBrandId.Value);
            var tagIds = sale.SaleLines.Select(s => s.ItemTagIds);

            var applicablePromotions = promotions.Where(p =>
                    ValidTriggers(sale.Triggers, null, p.PromotionTriggers, p.PromotionId,
                        p.BenefitItemCount == 0,
                        sale.Card) &&
                    ValidItems(itemIds, itemGroupIds, itemSubGroupIds, brandIds, p, tagIds.ToList()
                    )
            ).ToArray();

            return applicablePromotions;
        }


        /// <summary>
        /// Items that disallow discounts are rejected first. Single values become one-element
        /// lists, and a null group, brand or tag list becomes empty, which no detail of that kind
        /// can match. Passing ValidItems is not enough: some promotion list's details must also
        /// satisfy Matches for the item.
        /// </summary>
        public static bool IsPromotionAbblicableForItem(SalePromotion promotion, DiscountEngineSaleItem item, long? itemGroupId,
            long itemSubGroupId, long? itemBrandId, List<long> tagIds)
        {
            if (!item.AllowDiscount) return false;

            return
                ValidItems(new List<long> {item.ItemId},
                    itemGroupId.HasValue ? new List<long> {itemGroupId.Value} : new List<long>(),
                    new List<long> {itemSubGroupId},
                    itemBrandId.HasValue ? new List<long> {itemBrandId.Value} : new List<long>(),
                    promotion,
                    (tagIds != null ? new List<List<long>> {tagIds} : new List<List<long>>()).ToList()) &&
                promotion.PromotionsLists.Any(l => l.PromotionDetails.Matches(item));
        }


        /// <summary>
        /// Unlike the sale-level filter, this passes the combination through, so triggers it has
        /// already consumed are taken into account.
        /// </summary>
        public static bool IsPromotionTriggered(IEnumerable<SalePromotionTrigger> promotionTriggers,
            IEnumerable<SaleTrigger> saleTriggers, PromotionMatchCombination application, long promotionId, bool applyToAll,
            SaleDiscountEngineCard card)
        {
            var isValid = ValidTriggers(saleTriggers, application, promotionTriggers, promotionId,applyToAll , card);

            return isValid;
        }

        /// <summary>
        /// No promotion triggers means valid. Otherwise every promotion trigger needs a matching
        /// sale trigger, and it must also be multi-use, or have no combination, or not match a
        /// trigger the combination already used. A used trigger is still allowed when it was used
        /// by this same promotion and applyToAll is true.
        /// </summary>
        private static bool ValidTriggers(IEnumerable<SaleTrigger> saleTriggers, PromotionMatchCombination application,
            IEnumerable<SalePromotionTrigger> promotionTriggers, long promotionId, bool applyToAll, SaleDiscountEngineCard card)
        {
            return promotionTriggers.None() || promotionTriggers.All(t => saleTriggers.Any(st =>
                (t.MultiUse || application == null || !application._triggers.Any(pt => 
                    IsBarcodeValid(pt.Item1, t, card) && (pt.Item2!=promotionId||!applyToAll))
                ) && IsBarcodeValid(st, t, card)));
        }

        /// <summary>
        /// Keeps sale triggers that match some promotion trigger by barcode, or, when a card is
        /// given, by the card SchemaId text equalling the trigger barcode. Already used triggers
        /// stay only for multi-use promotion triggers.
        /// </summary>
        public static IEnumerable<SaleTrigger> GetAppliedTriggers(IEnumerable<SaleTrigger> saleTriggers, SalePromotion promotion, SaleDiscountEngineCard card=null)
        {
            return saleTriggers.Where(st => promotion.PromotionTriggers.Any(p =>
                (IsBarcodeValid(st, p, card) || (card != null && card.SchemaId.ToString() == p.Barcode)) && 
                (!st.Used || p.MultiUse))).ToList();
        }


        /// <summary>
        /// Both bounds are inclusive and a missing bound means no limit: with a minimum of 10 and
        /// no maximum, 10 passes and 9.99 fails.
        /// </summary>
        private static bool ValidAmount(Decimal amount, SalePromotion promotion)
        {
            return (!promotion.MinAmount.HasValue || promotion.MinAmount.Value <= amount) &&
                   (!promotion.MaxAmount.HasValue || promotion.MaxAmount.Value >= amount);
        }

        /// <summary>
        /// No lists means the promotion is not item-restricted. A list qualifies when a non-exclude
        /// detail matches an id, group, subgroup, brand or any line's tag. It also qualifies when
        /// any detail names a sale line, or when it has no non-exclude details at all. Exclude
        /// details never disqualify a promotion here.
        /// </summary>
        private static bool ValidItems(IEnumerable<long> itemIds, IEnumerable<long> itemGroupIds, IEnumerable<long> itemSubGroupIds,
            IEnumerable<long> brandIds,
            SalePromotion promotion, IEnumerable<List<long>> tagIds)
        {
            return promotion.PromotionsLists.None() || promotion.PromotionsLists.Any(l =>
                       l.PromotionDetails.Where(d => !d.IsExcludeDetail && d.ItemId!=null)
                           .Any(d => itemIds.Contains(d.ItemId.Value))
                       || l.PromotionDetails.Where(d => !d.IsExcludeDetail && d.ItemGroupId!=null).Any(d => itemGroupIds.Contains(d.ItemGroupId.Value))
                       || l.PromotionDetails.Where(d => !d.IsExcludeDetail && d.ItemSubGroupId!=null).Any(d => itemSubGroupIds.Contains(d.ItemSubGroupId.Value))
                       || l.PromotionDetails.Where(d => !d.IsExcludeDetail && d.ItemBrandId!=null).Any(d => brandIds.Contains(d.ItemBrandId.Value))
                       || l.PromotionDetails.Where(d => !d.IsExcludeDetail && d.ItemTagId!=null)
                           .Any(d => tagIds.Select(g => g.Contains(d.ItemTagId.Value)).Any(b => b))
                       || l.PromotionDetails.Any(d => d.SaleLineId != null)
                       || l.PromotionDetails.None(d => !d.IsExcludeDetail)
                   );
        }

        /// <summary>
        /// Trigger types not handled below leave the result false.
        /// </summary>
        private static bool IsBarcodeValid(SaleTrigger saleTrigger, SalePromotionTrigger promotionTrigger, SaleDiscountEngineCard card = null)
        {
            var result = false;

            switch (promotionTrigger.TriggerType)
            {
                case TriggerTypes.BarcodeScan:
                case TriggerTypes.ManualAction:
                    // Ordinal, case-sensitive comparison of the two barcodes.
                    result = saleTrigger.Barcode.Equals(promotionTrigger.Barcode);
                    break;
                case TriggerTypes.BarcodePattern:
                    var indexFirstAsterisk = promotionTrigger.Barcode.IndexOf('*');
                    var indexLastAsterisk = promotionTrigger.Barcode.LastIndexOf('*');
                    // Patterns with no asterisk or more than one never match. With "*123" the
                    // barcode must end in "123", and with "AB*" it must start with "AB". If the
                    // asterisk is anywhere else, only the text before it is checked against the
                    // start of the barcode.
                    if (indexFirstAsterisk >= 0 && indexFirstAsterisk == indexLastAsterisk)
                        if (indexFirstAsterisk == 0)
                        {
                            // Starting at index 1 with length Length - 1, the substring is the
                            // whole text after the leading asterisk.
                            if (saleTrigger.Barcode.EndsWith(promotionTrigger.Barcode.Substring(indexFirstAsterisk + 1,
                                promotionTrigger.Barcode.Length - 1)))
                                result = true;
                        }
                        else if (saleTrigger.Barcode.StartsWith(promotionTrigger.Barcode.Substring(0,
                            indexFirstAsterisk)))
                        {
                            result = true;
                        }

                    break;
                case TriggerTypes.LoyaltyCard:
                    // Without a card this type never matches; with one, the sale barcode must
                    // equal the card barcode and the promotion barcode must equal the card's
                    // SchemaId as text.
                    if (card != null)
                        result = saleTrigger.Barcode.Equals(card.Barcode)
                                 && promotionTrigger.Barcode.Equals(card.SchemaId.ToString());
                    break;
            }

            return result;
        }
    }
}
