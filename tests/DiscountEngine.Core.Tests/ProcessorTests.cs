/*
 * Checks the discount engine's Processor on small sales built by helpers. The cases cover
 * percentage, fixed-price and amount-off promotions, mix and match, eligibility by date, price
 * line, customer and card, competing promotions, manual line and ticket discounts with and without
 * stacking, suggestions and discount barcodes. Each test runs Process at the current time and
 * reads the line discounts, the total or the suggestions.
 */
using System.Collections.ObjectModel;
using Alvono.Base.Extensions;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using DiscountEngine.Core;
using Xunit;

namespace DiscountEngine.Core.Tests
{
    // Calls Processor.Process the way 007's DiscountEngineService.ApplyDiscounts does.
    public class ProcessorTests
    {
        /// <summary>
        /// Builds a line of one item with the given quantity, unit price and index. The eighth
        /// argument allows a discount, and the no-discount line below sets it to false.
        /// </summary>
        private static SaleLine Line(int index, long itemId, decimal qty, decimal price) =>
            new SaleLine(itemId, 1, 1, null, qty, price, index, true, null, 21m, 1, false);

        private static Sale NewSale(params SaleLine[] lines) =>
            new Sale(1, 1, "user", 1, 1, 1, 1, 1, Guid.NewGuid(), true)
            {
                Triggers = new ObservableCollection<SaleTrigger>(),
                SaleLines = new ObservableCollection<SaleLine>(lines)
            };

        /// <summary>
        /// Builds an active promotion that started yesterday, with a single list 1 holding the
        /// given items. Both the qualifying count and the benefit count are itemCount.
        /// </summary>
        private static SalePromotion Promotion(long id, BenefitTypes type, decimal amount, int itemCount, params long[] itemIds) => new SalePromotion
        {
            PromotionId = id, Name = "P" + id, PromotionType = 1, IsActive = true, Start = DateTime.Today.AddDays(-1),
            BenefitType = type, BenefitAmount = amount, ItemCount = itemCount, BenefitItemCount = itemCount,
            PromotionsLists = { new SalePromotionList { PromotionId = id, ListId = 1, PromotionDetails = itemIds.Select(i => new SalePromotionDetail { ListId = 1, ItemId = i }).ToList() } }
        };

        /// <summary>
        /// Null settings fall back to SaleDiscountSettings.Default.
        /// </summary>
        private static Processor.ProcessResult Process(Sale sale, SaleDiscountSettings settings, params SalePromotion[] promotions) =>
            Processor.Process(sale, settings ?? SaleDiscountSettings.Default, DateTime.Now, promotions);

        private static decimal[] Discounts(Processor.ProcessResult result) => result.Sale.SaleLines.Select(l => l.Discount).ToArray();

        [Fact]
        public void PercentagePromotionDiscountsEveryUnitOfItsItem()
        {
            // Two units of 10 at 10% give 2 on the first line, and the line of 5 is outside the
            // promotion.
            var result = Process(NewSale(Line(1, 1, 2, 10), Line(2, 2, 1, 5)), null, Promotion(1, BenefitTypes.Perc, 10, 1, 1));
            Assert.Equal(new[] { 2m, 0m }, Discounts(result));
            Assert.Equal(2m, result.TotalDiscount);
            Assert.All(result.Sale.SaleLines[0].SaleLineDetails, d => Assert.Equal(1, d.SaleLineDiscounts.Single().PromotionId));

            // scaling: every whole pair of the five units, in one application
            var scaling = Promotion(2, BenefitTypes.Perc, 10, 2, 1).With(p => p.Scaling = true);
            // Five units hold two whole pairs, so four units of 10 at 10% make 4 and the fifth
            // unit gets nothing.
            Assert.Equal(4m, Process(NewSale(Line(1, 1, 5, 10)), null, scaling).TotalDiscount);

            // of two lines of the same item and price, the one that allows no discount gets none
            var noDiscount = new SaleLine(1, 1, 1, null, 1, 10, 1, false, null, 21m, 1, false);
            // 20% of 10 is 2, and it goes only to the line that allows discounts.
            Assert.Equal(new[] { 0m, 2m }, Discounts(Process(NewSale(noDiscount, Line(2, 1, 1, 10)), null, Promotion(1, BenefitTypes.Perc, 20, 1, 1))));
        }

        [Fact]
        public void FixedPriceAndAmountOff()
        {
            // Two units of 10 at 7 each save 3 each, 6 in all. Taking one off each of three units
            // saves 3.
            Assert.Equal(6m, Process(NewSale(Line(1, 1, 2, 10)), null, Promotion(1, BenefitTypes.ForAmount, 7, 1, 1)).TotalDiscount);
            Assert.Equal(3m, Process(NewSale(Line(1, 1, 3, 10)), null, Promotion(1, BenefitTypes.Amount, 1, 1, 1)).TotalDiscount);
        }

        [Fact]
        public void MixAndMatchTakesUnitsOfSeveralLines()
        {
            // two for 12: 10+10 -> 8 off, and the third 10 with the 5 -> 3 off
            var result = Process(NewSale(Line(1, 1, 1, 10), Line(2, 2, 1, 5), Line(3, 1, 2, 10)), null, Promotion(1, BenefitTypes.ForAmount, 12, 2, 1, 2));
            // The two tens give 8 and the ten with the five gives 3, 11 in all. Of that 3, 1 lands
            // on the line of 5.
            Assert.Equal(11m, result.TotalDiscount);
            Assert.Equal(1m, result.Sale.SaleLines[1].Discount);

            // buy three, the cheapest free
            var threeForTwo = Promotion(2, BenefitTypes.Perc, 100, 3, 1, 2).With(p => p.BenefitItemCount = 1);
            // Three units qualify, 10, 10 and 5, and only the cheapest, the 5, is made free.
            Assert.Equal(new[] { 0m, 5m }, Discounts(Process(NewSale(Line(1, 1, 2, 10), Line(2, 2, 1, 5)), null, threeForTwo)));

            // buy the first, get the second at half price (the first list is no advantage)
            var buyGet = Promotion(3, BenefitTypes.Perc, 50, 2, 1).With(p => p.BenefitItemCount = 1, p => p.PromotionsLists[0].IsAdvantage = false, p => p.PromotionsLists[0].MinHit = 1);
            // The second list holds item 2 and needs one hit. Only that list is an advantage, so
            // half price falls on one unit of 6, giving 3, and the first line gets nothing.
            buyGet.PromotionsLists.Add(new SalePromotionList { PromotionId = 3, ListId = 2, MinHit = 1, PromotionDetails = { new SalePromotionDetail { ListId = 2, ItemId = 2 } } });
            Assert.Equal(new[] { 0m, 3m }, Discounts(Process(NewSale(Line(1, 1, 1, 10), Line(2, 2, 2, 6)), null, buyGet)));
        }

        [Fact]
        public void PromotionOutsideItsDatesPriceLineOrCustomerIsNotApplied()
        {
            var expired = Promotion(1, BenefitTypes.Perc, 10, 1, 1).With(p => p.Start = DateTime.Today.AddDays(-9), p => p.End = DateTime.Today.AddDays(-1));
            var inactive = Promotion(2, BenefitTypes.Perc, 10, 1, 1).With(p => p.IsActive = false);
            var priceLine = Promotion(3, BenefitTypes.Perc, 10, 1, 1).With(p => p.PriceLineId = 2);
            var customer = Promotion(4, BenefitTypes.Perc, 10, 1, 1).With(p => p.CustomerId = 7);
            // Each promotion fails one rule: it ended yesterday, it is inactive, it has another
            // price line, or it needs a customer the sale lacks.
            Assert.Equal(0m, Process(NewSale(Line(1, 1, 1, 10)), null, expired, inactive, priceLine, customer).TotalDiscount);

            var sale = NewSale(Line(1, 1, 1, 10));
            sale.PriceLineId = 2;
            // Once the sale has the matching price line, and later the matching customer, 10% of
            // 10 gives 1.
            Assert.Equal(1m, Process(sale, null, priceLine).TotalDiscount);
            sale.Customer = new Customer { Id = 7 };
            Assert.Equal(1m, Process(sale, null, customer).TotalDiscount);
        }

        [Fact]
        public void CardPromotionAppliesOnlyWithTheCard()
        {
            var promotion = Promotion(1, BenefitTypes.Perc, 50, 1, 1);
            promotion.PromotionTriggers.Add(new SalePromotionTrigger { PromotionId = 1, Barcode = "7", TriggerType = TriggerTypes.LoyaltyCard });
            var sale = NewSale(Line(1, 1, 1, 10));
            Assert.Equal(0m, Process(sale, null, promotion).TotalDiscount);

            sale.Card = new SaleDiscountEngineCard { Barcode = "11000123", SchemaId = 7 };
            sale.Triggers.Add(new SaleTrigger { Barcode = "11000123", TriggerType = TriggerTypes.LoyaltyCard });
            // With a card and a loyalty-card trigger on the sale, 50% of 10 gives 5.
            Assert.Equal(5m, Process(sale, null, promotion).TotalDiscount);
        }

        [Fact]
        public void OfCompetingPromotionsTheLargerDiscountIsKept()
        {
            var result = Process(NewSale(Line(1, 1, 1, 10), Line(2, 2, 1, 10)), null,
                Promotion(1, BenefitTypes.Perc, 10, 1, 1, 2), Promotion(2, BenefitTypes.ForAmount, 15, 2, 1, 2), Promotion(3, BenefitTypes.Perc, 20, 1, 2));
            // Promotion 1 gives 1 on each line and promotion 3 gives 2 on the second line. Two for
            // 15 on two tens gives 5, so promotion 2 is kept on both lines.
            Assert.Equal(5m, result.TotalDiscount);
            Assert.All(result.Sale.SaleLines.SelectMany(l => l.SaleLineDetails), d => Assert.Equal(2, d.SaleLineDiscounts.Single().PromotionId));
        }

        [Fact]
        public void ManualLineAndTicketDiscounts()
        {
            // as 007 does: manual discounts kept on the sale and handed in with the promotions
            var sale = NewSale(Line(1, 1, 2, 10), Line(2, 2, 1, 5));
            sale.ManualDiscounts.Add(SaleManualDiscount.CreateManualDiscount(2, BenefitTypes.Perc, 10));
            // Only the manual discounts are handed in, and 10% on the second line's 5 gives 0.5.
            Assert.Equal(new[] { 0m, 0.5m }, Discounts(Process(sale, null, sale.ManualDiscounts.GetAll().ToArray())));

            // a ticket amount spread over the units by price; without stacking it competes with the line discount and wins
            sale.ManualDiscounts.Add(SaleManualDiscount.CreateTicketDiscount(BenefitTypes.Amount, 3));
            // Spreading 3 over units of 10, 10 and 5, total 25, gives 1.2 to each ten and 0.6 to
            // the five, so 2.4 and 0.6. The ticket's 0.6 beats the line's 0.5.
            Assert.Equal(new[] { 2.4m, 0.6m }, Discounts(Process(sale, null, sale.ManualDiscounts.GetAll().ToArray())));

            // a ticket discount stacks on a promotion only where the settings allow it
            var promotion = Promotion(1, BenefitTypes.Perc, 10, 1, 1);
            var percTicket = SaleManualDiscount.CreateTicketDiscount(BenefitTypes.Perc, 10);
            // Without stacking, the total is 10% of 25, which is 2.5.
            Assert.Equal(2.5m, Process(NewSale(Line(1, 1, 2, 10), Line(2, 2, 1, 5)), null, promotion, percTicket).TotalDiscount);
            var settings = new SaleDiscountSettings();
            settings.AllowDiscountOnDiscount(1, ReservedPromotionClasses.ManualTicketDiscount);
            // With stacking allowed, the promotion gives 2 and 10% of the remaining 18 is 1.8.
            // Adding 0.5 on the line of 5 makes 4.3.
            Assert.Equal(4.3m, Process(NewSale(Line(1, 1, 2, 10), Line(2, 2, 1, 5)), settings, promotion, percTicket).TotalDiscount);
        }

        [Fact]
        public void SuggestNamesTheMissingItems()
        {
            var promotion = Promotion(1, BenefitTypes.ForAmount, 12, 2, 1, 2);
            var suggested = Processor.Suggest(NewSale(Line(1, 1, 1, 10)), SaleDiscountSettings.Default, DateTime.Now, promotion).Candidates;
            // One unit of item 1 is not enough for two for 12, so item 2 is named as the candidate
            // that would complete it.
            Assert.Contains(suggested, c => c.Promotion == promotion && c.ItemId == 2);

            var result = Process(NewSale(Line(1, 1, 1, 10)), null, promotion);
            Assert.Equal(0m, result.TotalDiscount);
            Assert.Contains(result.Suggestions, c => c.ItemId == 2);
        }

        [Fact]
        public void DiscountBarcodeCarriesCompanyIdAndItsPrefixAndPostfix()
        {
            var barcode = new DiscountBarcode(5, 42).GenerateBarcode("200", "888");
            // The prefix, the zero-padded ids and the postfix are joined into 15 digits.
            Assert.Equal("200050000042888", barcode);
            Assert.True(DiscountBarcode.HasBarcodePrefix(barcode, "200"));
            Assert.True(DiscountBarcode.HasBarcodePostfix(barcode, "888"));
            Assert.False(DiscountBarcode.HasBarcodePrefix(new DiscountBarcode(5, 42).GenerateBarcode(), "200"));
            // A four-character prefix is rejected.
            Assert.Throws<ArgumentException>(() => new DiscountBarcode(5).GenerateBarcode("1234"));
        }
    }
}
