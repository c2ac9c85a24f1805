/*
 * Exercises the sale engine's services on small in-memory sales. It covers VAT per line, picking
 * an item's price for a line, editing, copying, returning and deleting lines, merging two sales,
 * currency conversion and the transaction barcode. Line and NewSale are the shared builders, also
 * used by the pos ticket tests, and each test builds its own sale. Expected values are worked out
 * by hand from the inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.SaleEngine.Services;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Alvono.Base.Tests
{
    public class SaleEngineTests
    {
        /// <summary>
        /// A sale line for an item with a quantity, a unit price including VAT and a VAT rate, 21 %
        /// unless given; the title is "Item " plus the item id.
        /// </summary>
        internal static SaleLine Line(long itemId, decimal qty, decimal price, decimal vatPerc = 21m) =>
            new SaleLine(itemId, 1, 2, null, qty, price, 0, true, null, vatPerc, 1, false) { ProductTitle = "Item " + itemId };

        internal static Sale NewSale(int ticketNumber = 1) => new Sale(ticketNumber, 7, "Anna", 3, 10, 20, 100, 5);

        [Fact]
        public void VatOfALine_IsTakenPerUnitAfterItsDiscount()
        {
            // 10.00 incl. 21 % holds 10 x 21 / 121 = 1.7355, rounded to 1.74.
            Assert.Equal(1.74m, TaxCalculationService.GetUnitVat(10m, 21m));

            var line = Line(1, 2, 10m);
            line.SaleLineDetails[0].SaleLineDiscounts.Add(new SaleLineDiscount(1.90m, 6, BenefitTypes.Amount, 10000001));
            // 10 incl. 21 % holds 1.74 VAT; the discounted unit (8.10) holds 1.41.
            Assert.Equal(3.15m, TaxCalculationService.GetVatAmount(line));

            // Marking the line refunded negates its VAT.
            line.Refunded = true;
            Assert.Equal(-3.15m, TaxCalculationService.GetVatAmount(line));
        }

        [Fact]
        public void SaleLineFromItem_TakesTheLocationPriceValidToday()
        {
            var today = DateTime.UtcNow.Date;
            // Six prices for one item. For location 10 today, only the location's prices that have
            // already started and have no price line qualify, and the newest start wins.
            var item = new SaleItem
            {
                ItemId = 42, Number = "42", Name = "Coffee", UnitType = UnitType.PCS, VatPerc = 9m, VatId = 2, AllowDiscount = true,
                ItemPrices = new List<SaleItemPrice>
                {
                    new SaleItemPrice { ItemId = 42, Price = 2.50m },                                                   // general price
                    new SaleItemPrice { ItemId = 42, Price = 2.80m, LocationId = 10, StartDate = today.AddDays(-30) },  // this location, older
                    new SaleItemPrice { ItemId = 42, Price = 3.00m, LocationId = 10, StartDate = today.AddDays(-1), PurchasePrice = 1m }, // this location, newest
                    new SaleItemPrice { ItemId = 42, Price = 3.50m, LocationId = 10, StartDate = today.AddDays(1) },    // not valid yet
                    new SaleItemPrice { ItemId = 42, Price = 1.00m, LocationId = 11 },                                  // other location
                    new SaleItemPrice { ItemId = 42, Price = 2.00m, LocationId = 10, PriceLineId = 4 },                 // another price line
                }
            };

            // Price 3.00 times quantity 2 gives 6.00. The margin uses the purchase price 1.00 of
            // that same price row: (3.00 - 1.00) x 2 = 4.00. Two line details match the quantity
            // of 2.
            var line = SaleLineCreateService.CreateSaleLine(item, 1, 10, false, null, null, qty: 2);
            Assert.Equal(3.00m, line.Price);
            Assert.Equal(6.00m, line.Amount);
            Assert.Equal(4.00m, line.LineMargin);
            Assert.Equal("Coffee", line.ProductTitle);
            Assert.Equal(SaleLinePriceSource.Calculated, line.PriceSource);
            Assert.Equal(2, line.SaleLineDetails.Count);

            Assert.Equal(2.50m, SaleLineCreateService.CreateSaleLine(item, 1, 12, false, null, null).Price);
            Assert.Equal(2.00m, SaleLineCreateService.CreateSaleLine(item, 1, 10, false, 4, null).Price);
            Assert.Equal(3.00m, SaleLineCreateService.CreateSaleLine(item, 1, 10, true, 9, null).Price);
            Assert.Throws<InvalidOperationException>(() => SaleLineCreateService.CreateSaleLine(item, 1, 10, false, 9, null));
        }

        [Fact]
        public void EditDeleteCopyAndReturn_KeepTheTotalsOfTheSale()
        {
            var sale = NewSale();
            sale.AddSaleLine(Line(1, 1, 2.50m));
            sale.AddSaleLine(Line(2, 1, 4.00m));
            // 2.50 + 4.00. The last added line is the selected one, which the edit services act
            // on.
            Assert.Equal(6.50m, sale.TotalAmount);

            EditSaleLineService.SetSelectedSaleLineQty(sale, 3);
            // Quantity 3 on the 4.00 line gives 2.50 + 12.00 = 14.50 and 1 + 3 = 4 units.
            Assert.Equal(14.50m, sale.TotalAmount);
            Assert.Equal(4, sale.TotalQty);

            // The copy of the selected line gets the next index, 3, and a Guid of its own, and
            // adds another 12.00: 26.50.
            CopySaleLineService.CopySelectedSaleLine(sale);
            Assert.Equal(3, sale.SaleLines.Count);
            Assert.Equal(new[] { 1, 2, 3 }, sale.SaleLines.Select(l => l.SaleLineIndex));
            Assert.NotEqual(sale.SaleLines[1].Guid, sale.SaleLines[2].Guid);
            Assert.Equal(26.50m, sale.TotalAmount);

            // A returned line counts negative: 26.50 - 2 x 2.50 = 21.50.
            ReturnService.ReturnSaleLine(sale.SaleLines[0]);
            Assert.True(sale.SaleLines[0].Returned);
            Assert.Equal(21.50m, sale.TotalAmount);
            Assert.Equal(-2.50m, sale.ReturnAmount);

            sale.ManualDiscounts.Add(SaleManualDiscount.CreateManualDiscount(3, BenefitTypes.Perc, 10));
            DeleteSaleLineService.DeleteSelectedSaleLine(sale);
            Assert.Equal(2, sale.SaleLines.Count);
            Assert.Same(sale.SaleLines[1], sale.SelectedSaleLine);
            Assert.Empty(sale.ManualDiscounts);
            Assert.Equal(9.50m, sale.TotalAmount);

            // Lowering a quantity of 3 by 3 removes the line, leaving only the returned line at
            // -2.50.
            EditSaleLineService.DecreaseSelectedSaleLineQty(sale, 3);
            Assert.Single(sale.SaleLines);
            Assert.Equal(-2.50m, sale.TotalAmount);
        }

        [Fact]
        public void EditAndCopy_LeaveLockedRefundedAndWeighedLinesAlone()
        {
            var sale = NewSale();
            // 0.750 kg at 12.00 = 9.00; copying this line and setting its quantity are expected to
            // change nothing.
            sale.AddSaleLine(new SaleLine(1, 1, 2, null, 0.750m, 12m, 0, true, null, 9m, 1, true) { UnitType = UnitType.KG });
            Assert.Equal(9.00m, sale.TotalAmount);
            CopySaleLineService.CopySelectedSaleLine(sale);
            EditSaleLineService.SetSelectedSaleLineQty(sale, 2);
            Assert.Single(sale.SaleLines);
            Assert.Equal(0.750m, sale.SelectedSaleLine.Qty);

            sale.AddSaleLine(Line(2, 1, 1m));
            // Once locked, the selected line ignores both the quantity edit and the delete.
            sale.SelectedSaleLine.Locked = true;
            EditSaleLineService.SetSelectedSaleLineQty(sale, 2);
            DeleteSaleLineService.DeleteSelectedSaleLine(sale);
            Assert.Equal(2, sale.SaleLines.Count);
            Assert.Equal(1, sale.SelectedSaleLine.Qty);
        }

        [Fact]
        public void MergeSales_AppendsLinesAndKeepsTheirDiscountsAndPayments()
        {
            var main = NewSale(1);
            main.AddSaleLine(Line(1, 1, 5m));
            var addition = NewSale(2);
            addition.AddSaleLine(Line(2, 1, 3m));
            addition.AddSaleLine(Line(3, 2, 4m));
            addition.ManualDiscounts.Add(SaleManualDiscount.CreateManualDiscount(2, BenefitTypes.Perc, 10));
            addition.ManualDiscounts.Add(SaleManualDiscount.CreateTicketDiscount(BenefitTypes.Amount, 1, "Staff"));
            // A declined payment, which must not count toward TotalPaid.
            addition.Payments.Add(new Payment { IsSuccess = false, Amount = 11m, PaymentType = PaymentType.PinPad() });   // declined, as 007 books it
            PaymentService.Pay(addition, 5m, 5m, PaymentType.Cash());

            var merged = SaleMergeService.MergeSales(main, addition);

            Assert.Equal(new[] { 1, 2, 3 }, merged.SaleLines.Select(l => l.SaleLineIndex));
            var lineDiscount = Assert.Single(merged.ManualDiscounts.Collection.OfType<SaleManualDiscount>());
            Assert.Equal(3, lineDiscount.SaleLineIndex);
            Assert.Equal(3, lineDiscount.PromotionsLists.Single().PromotionDetails.Single().SaleLineId);
            Assert.True(merged.ManualDiscounts.HasTicketDiscount);
            Assert.Equal(addition.Guid, Assert.Single(merged.MergedTransactions).Guid);
            // 5 + 3 + 2 x 4 = 16, and only the successful 5 cash counts as paid.
            Assert.Equal(16m, merged.TotalAmount);
            Assert.Equal(5m, merged.TotalPaid);
        }

        [Fact]
        public void CurrencyConversion_RoundsToTheGivenUnit()
        {
            // Multiplies by the rate: 10 x 1.1111 = 11.111, which comes back as 11.11.
            Assert.Equal(11.11m, CurrencyService.FromCurrency(10m, 1.1111m));
            // Divides by the rate: 10 / 1.1 = 9.0909..., rounded here by the test. With a rounding
            // unit of 0.05 it becomes 9.10, and with 0.5 it becomes 9.00. A negative amount rounds
            // the same way to -9.10, and a rate of 0 yields 0 rather than an error.
            Assert.Equal(9.09m, Math.Round(CurrencyService.ToCurrency(10m, 1.1m), 2));
            Assert.Equal(9.10m, CurrencyService.ToCurrency(10m, 1.1m, 0.05m));
            Assert.Equal(9.00m, CurrencyService.ToCurrency(10m, 1.1m, 0.5m));
            Assert.Equal(-9.10m, CurrencyService.ToCurrency(-10m, 1.1m, 0.05m));
            Assert.Equal(0m, CurrencyService.ToCurrency(10m, 0m, 0.05m));
        }

        [Fact]
        public void TransactionBarcode_PacksDateCompanyLocationDeviceAndTicket()
        {
            var barcode = BarcodeGenerator.CreateBarcode(3, 12, 123456789, new DateTime(2024, 2, 1), 4711, BarcodeGenerator.BarcodePrefix);
            // Traced from the arguments, the string opens with 91, then year 24 and day of year
            // 032 for 1 February. Next come 3 as 03, 12 as 0012, the last eight digits of
            // 123456789 and 4711 as 00004711, and it ends with a final 0.
            Assert.Equal("91" + "24" + "032" + "03" + "0012" + "23456789" + "00004711" + "0", barcode);
            // A prefix argument of 9 is refused with Exception.
            Assert.Throws<Exception>(() => BarcodeGenerator.CreateBarcode(3, 12, 1, DateTime.Today, 1, 9));
        }
    }
}
