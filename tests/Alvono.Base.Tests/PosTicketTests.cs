/*
 * Round-trips a paid sale through its pos ticket. SaleConverter turns the sale into ticket
 * objects, and plain JsonConvert serialization stands for storage. PosTicketConverter then
 * rebuilds a sale, either from the embedded PosTicketSale or, once that object is removed, from
 * the remaining objects. PaidSale builds the shared fixture on the SaleEngineTests helpers, and
 * the tests check totals, VAT, payments, discounts and the customer on both paths. A refund
 * started from the same sale becomes its own ticket and is merged with the parent by
 * CombinePosTicketsService, which should leave only what was not brought back.
 */
using System;
using System.Linq;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using Newtonsoft.Json;

namespace Alvono.Base.Tests
{
    public class PosTicketTests
    {
        /// <summary>
        /// Two lines: 2 x 10.00 at 21 % with 1.00 off one unit, and 1 x 5.00 at 9 %. There is also
        /// a 1.00 manual discount on line index 1 and a customer. Payments are 20 cash plus 4 by
        /// PinPad with one EFT print line and a card name; 20 + 4 = 24 is the total the tests
        /// expect, and the sale must end finished.
        /// </summary>
        private static Sale PaidSale()
        {
            var sale = SaleEngineTests.NewSale(12);
            sale.AddSaleLine(SaleEngineTests.Line(1, 2, 10m));
            sale.AddSaleLine(SaleEngineTests.Line(2, 1, 5m, 9m));
            sale.SaleLines[0].SaleLineDetails[0].SaleLineDiscounts.Add(new SaleLineDiscount(1m, 6, BenefitTypes.Amount, 10000001));
            sale.ManualDiscounts.Add(SaleManualDiscount.CreateManualDiscount(1, BenefitTypes.Amount, 1m));
            sale.Customer = new Customer { Id = 8, Name = "Jansen", Email = "j@example.org" };
            PaymentService.Pay(sale, 20m, 20m, PaymentType.Cash());
            PaymentService.Pay(sale, 4m, 4m, PaymentType.PinPad(), eftPrintLines: new() { PrintLineText.CreateCenter("VISA ****1234") }, cardName: "VISA");
            return sale;
        }

        [Fact]
        public void SaleToPosTicketAndBack_KeepsLinesDiscountsPaymentsAndTotals()
        {
            var sale = PaidSale();
            Assert.True(sale.IsFinished);

            var posTicket = SaleConverter.ConvertSaleToPosTicket(sale, 3);
            Assert.Equal(24m, posTicket.GetFirstOfType<PosTicketTotal>().TotalAmount);
            // One PosTicketTaxInfo per rate, in the order 21 then 9.
            Assert.Equal(new[] { 21m, 9m }, posTicket.GetObjectsOfType<PosTicketTaxInfo>().Select(t => t.TaxRate));
            // The asserted 3.71 matches VAT taken per unit: 1.74 on the full 10.00 unit, 1.56 on
            // the 9.00 unit and 0.41 on 5.00 at 9 %.
            Assert.Equal(3.71m, posTicket.GetFirstOfType<PosTicketTotal>().TotalVatAmount);
            Assert.Equal("j@example.org", posTicket.GetCustomerEmail());

            // as stored and read by plain JsonConvert (011, 007), and without the embedded open sale, so that the sale is rebuilt from the objects
            var stored = JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(JsonConvert.SerializeObject(posTicket));
            // RemoveObjectsOfType returns how many objects it dropped, so exactly one
            // PosTicketSale must have been in the stored ticket.
            Assert.Equal(1, stored.RemoveObjectsOfType<PosTicketSale>());
            Assert.False(stored.ContainsType<PosTicketSale>());
            var restored = PosTicketConverter.ConvertPosTicketToSale(stored);

            // Lines are compared as tuples of index, item, quantity, price and discount, so any of
            // these lost on the object path shows up as a sequence mismatch.
            Assert.Equal(sale.Guid, restored.Guid);
            Assert.Equal(sale.SaleLines.Select(l => (l.SaleLineIndex, l.ItemId, l.Qty, l.Price, l.Discount)),
                restored.SaleLines.Select(l => (l.SaleLineIndex, l.ItemId, l.Qty, l.Price, l.Discount)));
            Assert.Equal(sale.TotalAmount, restored.TotalAmount);
            Assert.Equal(sale.TotalDiscount, restored.TotalDiscount);
            Assert.Equal(sale.TotalPaid, restored.TotalPaid);
            // Payment order is kept, cash first and then PinPad, and the PinPad payment keeps its
            // card name and its single centered EFT line.
            Assert.Equal(new[] { "Cash", "PinPad" }, restored.Payments.Select(p => p.PaymentType.Name));
            Assert.Equal("VISA", restored.Payments[1].MappedCardName);
            Assert.Equal("VISA ****1234", Assert.IsType<PrintLineText>(Assert.Single(restored.Payments[1].EftPrintLines)).Center.Text);
            var manual = Assert.IsType<SaleManualDiscount>(Assert.Single(restored.ManualDiscounts));
            // The manual discount still points at sale line index 1 after the rebuild.
            Assert.Equal(1, manual.SaleLineIndex);
            Assert.Equal("Jansen", restored.Customer.Name);

            // with the embedded sale, the open sale comes back as it was
            var reopened = PosTicketConverter.ConvertPosTicketToSale(JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(JsonConvert.SerializeObject(posTicket)));
            Assert.Equal(sale.TotalAmount, reopened.TotalAmount);
            Assert.Equal(1, Assert.IsType<SaleManualDiscount>(Assert.Single(reopened.ManualDiscounts)).SaleLineIndex);
            Assert.IsType<PrintLineText>(Assert.Single(reopened.Payments[1].EftPrintLines));
        }

        [Fact]
        public void SaleRebuiltFromItsTicket_KeepsAVoucherPayment()
        {
            var sale = SaleEngineTests.NewSale(12);
            sale.AddSaleLine(SaleEngineTests.Line(1, 1, 10m));
            PaymentService.Pay(sale, 4m, 4m, PaymentType.Cash());
            PaymentService.Pay(sale, 6m, 6m, PaymentType.Voucher());
            var stored = JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(JsonConvert.SerializeObject(SaleConverter.ConvertSaleToPosTicket(sale, 3)));
            stored.RemoveObjectsOfType<PosTicketSale>();

            // 4 cash plus 6 voucher: TotalPaid only comes back as 10 if the voucher payment
            // survives the rebuild from objects.
            Assert.Equal(10m, PosTicketConverter.ConvertPosTicketToSale(stored).TotalPaid);
        }

        [Fact]
        public void RefundTicket_CombinedWithItsParent_LeavesWhatIsNotRefunded()
        {
            var sale = PaidSale();
            var parent = SaleConverter.ConvertSaleToPosTicket(sale, 3);

            // The fresh refund carries the negated total of the sale, -24.
            var refund = RefundService.StartRefund(sale, 13, 7, "Anna", 5, 3, 10, 100, 20, 1);
            Assert.True(refund.IsRefund);
            Assert.Equal(-24m, refund.TotalAmount);
            // Dropping the second line leaves the 5.00 line unrefunded.
            refund.SaleLines.RemoveAt(1);
            refund.SaleLines[0].Qty = -1;      // one of the two is brought back: the discounted unit
            var refundTicket = SaleConverter.ConvertSaleToPosTicket(refund, 3);
            Assert.Equal(sale.Guid, refundTicket.GetFirstOfType<PosTicketRefundInfo>().Guid);

            var combined = CombinePosTicketsService.CombinePosTicketWithParent(parent, refundTicket);

            // Combining keeps the refund's ticket number 13 and nets the quantities: 2 - 1 on the
            // first line and the untouched 1 on the second give 1 and 1. The unit left on the
            // first line is the full-price one, so its discount is 0 and its VAT 1.74 (10.00 at 21
            // %).
            Assert.Equal(13, combined.TicketNumber);
            var lines = combined.GetObjectsOfType<PosTicketItemSale>();
            Assert.Equal(new[] { 1m, 1m }, lines.Select(l => l.Qty));
            Assert.Equal(0m, lines[0].Discount);
            Assert.Equal(1.74m, lines[0].VatAmount);
            Assert.NotNull(combined.GetFirstOfType<PosTicketCustomerInfo>());
            // Every combined line carries the refund's ticket number as its FiscalIdentifier
            // attribute.
            Assert.All(lines, l => Assert.Equal("13", l.PosTicketAttributes.Get("FiscalIdentifier")));

            // Assert.Throws passes only for exactly Exception, not a subclass. The test expects a
            // refund line with ItemSaleId 9 to make the combine fail that way.
            refundTicket.GetFirstOfType<PosTicketItemSale>().ItemSaleId = 9;
            Assert.Throws<Exception>(() => CombinePosTicketsService.CombinePosTicketWithParent(parent, refundTicket));
        }
    }
}
