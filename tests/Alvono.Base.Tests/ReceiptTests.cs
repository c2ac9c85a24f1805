/*
 * Formats pos tickets into print lines with PosTicketFormatterService and checks the text a
 * customer or the kitchen would see. PaidSale builds the shared sale, Info wraps a ticket in a
 * ReceiptInfo with fixed settings and a chosen language, and Texts flattens the print lines into
 * comparable strings. Sale and refund receipts, a kitchen ticket and a balance sign-off are
 * checked in English, and the sale receipt also in Dutch. The last test draws the lines with
 * SkiaSharp onto a bitmap as wide as the paper and counts dark pixels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Utils;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using SkiaSharp;

namespace Alvono.Base.Tests
{
    public class ReceiptTests
    {
        /// <summary>
        /// Cola 2 x 2.50 at 21 % with a remark, and Sandwich 1 x 5.00 at 9 % with 1.00 off, make a
        /// 9.00 total. The payments, 4 by card plus 10 cash minus 5 change, also come to 9.
        /// </summary>
        private static Sale PaidSale()
        {
            var sale = new Sale(12, 7, "Anna", 3, 10, 20, 100, 5) { DeviceOrderNumber = 7 };
            sale.AddSaleLine(new SaleLine(1, 1, 2, null, 2, 2.50m, 0, true, null, 21m, 1, false) { ItemDescription = "Cola", Remark = "no ice" });
            sale.AddSaleLine(new SaleLine(2, 1, 2, null, 1, 5m, 0, true, null, 9m, 2, false) { ItemDescription = "Sandwich" });
            sale.SaleLines[1].SaleLineDetails[0].SaleLineDiscounts.Add(new SaleLineDiscount(1m, 6, BenefitTypes.Amount, 10000001));
            var cash = PaymentType.Cash();
            // CurrencyISO is what gives the cash lines their EUR label on the receipt.
            cash.CurrencyISO = "EUR";
            PaymentService.Pay(sale, 4m, 4m, PaymentType.PinPad(), cardName: "VISA");
            PaymentService.Pay(sale, 10m, 10m, cash);
            PaymentService.Pay(sale, -5m, -5m, cash);     // the change, as the till books it
            return sale;
        }

        /// <summary>
        /// The only header line given is a centered "#TYPE"; lang picks the language of the receipt
        /// texts.
        /// </summary>
        private static ReceiptInfo Info(Alvono.Base.PosTicket.Base.PosTicket ticket, string lang) =>
            new ReceiptInfo(ticket, 100, "Station", 42, "EUR", "NL", "123", false, "Lantetec BV", 3, true,
                EnforceEnterAmountEnum.Yes, CashcountEntryEnum.Simple, CashcountModeEnum.PerShift, false, null,
                new List<PrintLineBase> { PrintLineText.CreateCenter("#TYPE") }, null, ReceiptBarcodeEnum.None, OrderNumberPrintingEnum.Simple, lang);

        /// <summary>
        /// A text line becomes its non-null Left, Center and Right texts, trimmed and joined with "
        /// | ", so Cola on the left and 5.00 on the right give "Cola | 5.00". A columns line gives
        /// one such string per column, and any other kind of line gives none.
        /// </summary>
        private static List<string> Texts(IEnumerable<PrintLineBase> lines) => lines.SelectMany(l => l switch
        {
            PrintLineText t => new[] { string.Join(" | ", new[] { t.Left, t.Center, t.Right }.Where(o => o != null).Select(o => o.Text?.Trim())) },
            PrintLineColumns c => c.Columns.Select(col => string.Join(" | ", col.Select(o => o.Text?.Trim()))),
            _ => new string[0]
        }).ToList();

        [Theory]
        [InlineData("en", "*** Sale ***", "Discount", "VAT", "Total 3 items")]
        [InlineData("nl", "*** Verkoop ***", "Korting", "BTW", "Totaal 3 artikelen")]
        public void SaleTicket_ShowsHeaderItemsDiscountVatTotalPaymentsAndChange(string lang, string header, string discount, string vat, string total)
        {
            var lines = Texts(PosTicketFormatterService.FormatPosTicket(Info(SaleConverter.ConvertSaleToPosTicket(PaidSale(), 1), lang)));

            var expected = new[] { header, "Cola | 5.00", "2 x 2.50", "no ice", "Sandwich | 5.00", "1 x 5.00", $"{discount} | -1.00",
                $"{total} | EUR 9.00", "VISA | 4.00", "EUR | 10.00", "EUR | -5.00" };
            // Filtering the output down to the expected strings before comparing checks their
            // order and that each shows up once, while other lines in between are ignored.
            Assert.Equal(expected, lines.Where(expected.Contains));
            // The VAT table header reads "Rate" in English and "Tarief" in Dutch.
            Assert.Contains(lines, l => l.StartsWith("Rate") || l.StartsWith("Tarief"));
            Assert.Contains(lines, l => l.Contains(vat));
            Assert.Contains(lines, l => l.Replace(" ", "") == "21.00%4.140.86");   // 2 x 2.50 incl. 21 %: 0.43 a unit
            Assert.Contains(lines, l => l.Replace(" ", "") == "9.00%3.670.33");    // 4.00 incl. 9 %
            // The ticket number 12 is printed padded to six digits.
            Assert.Contains("Ticket | 000012", lines);
        }

        [Fact]
        public void RefundTicket_ShowsTheRefundedTicketAndNegativeAmounts()
        {
            var sale = PaidSale();
            // The refund of the whole sale is paid back with -9 cash, the negated total.
            var refund = RefundService.StartRefund(sale, 13, 7, "Anna", 5, 3, 10, 100, 20, 1);
            PaymentService.Pay(refund, -9m, -9m, PaymentType.Cash());

            var lines = Texts(PosTicketFormatterService.FormatPosTicket(Info(SaleConverter.ConvertSaleToPosTicket(refund, 1), "en")));

            Assert.Contains("*** Refund ***", lines);
            // The receipt names the refunded ticket, ending in its padded number 000012.
            Assert.Contains("Refund ticket | 100/000 000012", lines);
            // Amounts and quantities turn negative: Cola shows -5.00 for -2 x 2.50.
            Assert.Contains("Cola | -5.00", lines);
            Assert.Contains("-2 x 2.50", lines);
            Assert.Contains("Total -3 items | EUR -9.00", lines);
        }

        [Fact]
        public void KitchenTicket_ListsTheKitchenItemsWithRemarks()
        {
            var sale = PaidSale();
            sale.FloorObjectId = 4;
            sale.TabInfo1 = "Terrace";
            sale.TabInfo2 = "Table 4";
            var original = SaleConverter.ConvertSaleToPosTicket(sale, 1);
            // The kitchen ticket carries the original sale ticket inside a PosTicketPrintCopy
            // instead of lines of its own.
            var kitchen = new Alvono.Base.PosTicket.Base.PosTicket { TicketTypeEnum = TicketTypeEnum.KitchenPrint, Objects = { new PosTicketPrintCopy(original) } };

            var lines = Texts(PosTicketFormatterService.FormatPosTicket(ReceiptInfo.ForKitchenPrint(kitchen, 100, true, OrderNumberPrintingEnum.Simple)));

            // Tab info is joined with " - ", quantities print as "2x" followed by two spaces and
            // the name, and each remark follows its item.
            var expected = new[] { "*** Kitchen ***", "Terrace - Table 4", "Server: Anna", "Order: 7", "2x  Cola", "no ice", "1x  Sandwich", "Remark" };
            Assert.Equal(expected, lines.Where(expected.Contains));
        }

        [Fact]
        public void BalanceReport_TotalsPerPaymentType()
        {
            var report = new PosTicketBalanceReport
            {
                TotalCashPayments = 100m, CashPaymentCount = 4, TotalEftPayments = 50m, EftPaymentCount = 2, TotalOtherPayments = 10m, OtherPaymentCount = 1,
                EftPayments = { new TotalEftPayment { CardName = "VISA", NumberOfTransactions = 2, TotalAmount = 50m } },
                InitialCash = 20m, EnteredCash = 118m, ExpectedCash = 120m
            };
            var ticket = new Alvono.Base.PosTicket.Base.PosTicket { TicketTypeEnum = TicketTypeEnum.BalanceSignOff, UserName = "Anna", Objects = { report } };

            var lines = Texts(PosTicketFormatterService.FormatPosTicket(Info(ticket, "en")));

            Assert.Contains("* BALANCE SIGN OFF *", lines);
            // Turnover is the sum of the three payment totals: 100 + 50 + 10 = 160.
            Assert.Contains("Turnover | 160.00", lines);
            // Names, counts and amounts come out as three strings in matching order, with the VISA
            // breakdown after the three totals.
            Assert.Contains("Cash payments | Credit cards | Other payments | VISA", lines);
            Assert.Contains("4 x | 2 x | 1 x | 2 x", lines);
            Assert.Contains("100.00 | 50.00 | 10.00 | 50.00", lines);
            // End balance shows ExpectedCash, 120, and the difference is EnteredCash minus it: 118
            // - 120 = -2.
            Assert.Contains("End balance: | 120.00", lines);
            Assert.Contains("Difference: | -2.00", lines);
        }

        [Fact]
        public async Task ReceiptLines_DrawOntoABitmapOfThePaperWidth()
        {
            var lines = PosTicketFormatterService.FormatPosTicket(Info(SaleConverter.ConvertSaleToPosTicket(PaidSale(), 1), "en"));
            lines.Add(PrintLineDashed.Create());
            lines.Add(PrintLineText.CreateLeft(new string('W', 80) + " tea"));     // a first word wider than the paper goes on a line of its own
            const int paperWidth = 512;     // 80 mm at 64 units a centimetre
            using var bitmap = new SKBitmap(paperWidth, 3000);
            using var canvas = new SKCanvas(bitmap);
            canvas.Clear(SKColors.White);

            // y is the running height: each line is drawn with its baseline one FontSpacing below
            // the current top, and the height it returns is added on.
            var y = 0f;
            foreach (var line in lines)
            {
                // A new paint for each line, disposed at the end of the iteration, so nothing a
                // line sets on it reaches the next line.
                using var paint = PrintLineBase.CreateDefaultPaint(ReceiptInfo.DEFAULT_FONT_SIZE);
                y += await line.Print(canvas, paint, y + paint.FontSpacing, paperWidth, ReceiptInfo.DEFAULT_FONT_SIZE);
            }

            // The printed receipt must take at least 500 units and still fit in the 3000-row
            // bitmap.
            Assert.InRange(y, 500f, 3000f);
            // Counts pixels with a red channel below 128 over the drawn height; on the white
            // canvas these are the printed marks.
            var ink = Enumerable.Range(0, paperWidth).Sum(x => Enumerable.Range(0, (int)y).Count(row => bitmap.GetPixel(x, row).Red < 128));
            Assert.True(ink > 1000, $"ink {ink}");
        }
    }
}
