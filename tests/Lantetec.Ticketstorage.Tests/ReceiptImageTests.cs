/*
 * Formats a paid one-line sale into receipt print lines, with a QR code for the receipt number,
 * and renders them to a PNG for 80 mm paper. The code is drawn by a callback that records its text
 * and returns a plain 120 × 120 black square. The PNG's width, the code's text and the centre
 * column's dark pixels show where the code landed and that text was drawn as well.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Common.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Base.Utils;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Ticketstorage.PrintEngine;
using SkiaSharp;
using Xunit;

namespace Lantetec.Ticketstorage.Tests
{
    public class ReceiptImageTests
    {
        [Fact]
        public async Task FormattedReceiptRendersToAPngOfThePaperWidthWithItsQrCode()
        {
            var sale = new Sale(12, 7, "Anna", 3, 10, 20, 100, 5);
            sale.AddSaleLine(new SaleLine(1, 1, 2, null, 2, 2.50m, 0, true, null, 21m, 1, false) { ItemDescription = "Cola" });
            // The 5.00 paid in cash is exactly the sale's two lines at 2.50.
            PaymentService.Pay(sale, 5m, 5m, PaymentType.Cash());
            // With QRCode chosen, "T-000012" is the text the callback receives.
            var info = new ReceiptInfo(SaleConverter.ConvertSaleToPosTicket(sale, 1), 100, "Station", 42, "EUR", "NL", "T-000012", false, "Lantetec BV", 3, true,
                EnforceEnterAmountEnum.Yes, CashcountEntryEnum.Simple, CashcountModeEnum.PerShift, false, null, new List<PrintLineBase>(), null,
                ReceiptBarcodeEnum.QRCode, OrderNumberPrintingEnum.Simple, "en");
            var lines = PosTicketFormatterService.FormatPosTicket(info);
            lines.Add(PrintLineDashed.Create());
            var codes = new List<string>();

            // The callback returns a fully black square of known size, so the code's area can be
            // measured in the image.
            var png = await new PrintObjectsToImageConverter().ToImage(lines, 80, ReceiptInfo.DEFAULT_FONT_SIZE, line =>
            {
                codes.Add(line.Text);
                using var surface = SKSurface.Create(new SKImageInfo(120, 120));
                surface.Canvas.Clear(SKColors.Black);
                return Task.FromResult(surface.Snapshot());
            });

            using var image = SKBitmap.Decode(png);
            Assert.Equal(512, image.Width);     // 80 mm at 64 units a centimetre
            Assert.Equal(new[] { "T-000012" }, codes);
            // Column 256 is the middle of the 512-pixel width, so it crosses the centred code.
            var dark = Enumerable.Range(0, image.Height).Select(y => image.GetPixel(256, y).Red < 128).ToList();
            // This finds the longest run of consecutive dark pixels: for dark, dark, light, dark
            // it is 2.
            var longestRun = dark.Aggregate((run: 0, max: 0), (a, d) => d ? (a.run + 1, Math.Max(a.max, a.run + 1)) : (0, a.max)).max;
            Assert.InRange(longestRun, 120, 125);     // the code, centred
            // The dark pixels must exceed the square's 14,400 by more than 2,000, so the text
            // lines were drawn too.
            Assert.True(image.Pixels.Count(p => p.Red < 128) > 120 * 120 + 2000, "the text lines are drawn too");
        }
    }
}
