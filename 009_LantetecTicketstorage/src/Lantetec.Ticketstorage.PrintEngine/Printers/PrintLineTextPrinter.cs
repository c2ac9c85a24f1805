/*
 * Renders one row of ticket text onto a SkiaSharp canvas from up to three parts: left, center and
 * right. Print picks a width budget for each non-null part and wraps its trimmed text to that
 * budget. It then draws every part at the same y, anchored at the left edge, the middle or the
 * right edge of the line. The returned height is measured over the wrapped lines of all parts
 * together. The shared SKPaint carries color, size and bold state from part to part, and its color
 * is set back to black at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineTextPrinter : BasePrinterGeneric<PrintLineText>
    {
        public override Task<float> Print(PrintLineText text, SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            // An empty row draws nothing, leaves the paint untouched and adds zero height.
            if (text.IsEmpty)
                return Task.FromResult(0f);

            // A color string that fails to parse is ignored, so the paint keeps whatever color it
            // already had.
            if (!string.IsNullOrEmpty(text.Color))
            {
                if (SKColor.TryParse(text.Color, out SKColor color))
                    paint.Color = color;
            }

            // Each part is paired with the alignment it is drawn with, and unset parts are
            // dropped, so the count of entries picks the layout branch below.
            var filledObjects = new List<(PrintObject, SKTextAlign)>
            {
                (text.Left, SKTextAlign.Left),
                (text.Center, SKTextAlign.Center),
                (text.Right, SKTextAlign.Right)
            }.Where(x => x.Item1 != null).ToList();

            // Collects the wrapped lines of every drawn part so the row height can be measured
            // over all of them.
            var allLines = new List<List<string>>();

            // With all three parts present, each one may wrap within a third of the line.
            if (filledObjects.Count == 3)
            {
                foreach (var filledObject in filledObjects)
                {
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, filledObject, allLines, lineWidth / 3);
                }
            }
            else if (filledObjects.Count == 2)
            {
                // When center is one of two parts, both still get a third of the line. The
                // non-center part is drawn first.
                if (filledObjects.Any(x => x.Item2 == SKTextAlign.Center))
                {
                    var notCenter = filledObjects.First(x => x.Item2 != SKTextAlign.Center);
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, notCenter, allLines, lineWidth / 3);

                    var center = filledObjects.First(x => x.Item2 == SKTextAlign.Center);
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, center, allLines, lineWidth / 3);
                }
                else
                {
                    var left = filledObjects.First(x => x.Item2 == SKTextAlign.Left);
                    var right = filledObjects.First(x => x.Item2 == SKTextAlign.Right);

                    // These widths use the paint's current text size, since each part's own font
                    // size is applied only later, inside Print.
                    var leftWidth = MeasureWidth(paint, left.Item1.Text);
                    var rightWidth = MeasureWidth(paint, right.Item1.Text);

                    // Both parts get half the line when both overflow or both fit in a half. For
                    // example, with lineWidth 300, widths 400 and 400 or widths 100 and 120 give
                    // each part 150.
                    if ((leftWidth > lineWidth && rightWidth > lineWidth) || (leftWidth < lineWidth / 2 && rightWidth < lineWidth / 2))
                    {
                        PrintLines(canvas, paint, y, lineWidth, defaultFontSize, left, allLines, lineWidth / 2);
                        PrintLines(canvas, paint, y, lineWidth, defaultFontSize, right, allLines, lineWidth / 2);
                    }
                    else
                    {
                        // Otherwise the narrower part keeps its natural width and the wider one
                        // gets the rest. For example, left 200 and right 80 on 300 give left 220
                        // and right 80.
                        if (leftWidth > rightWidth)
                        {
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, left, allLines, lineWidth - rightWidth);
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, right, allLines, rightWidth);
                        }
                        else
                        {
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, left, allLines, leftWidth);
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, right, allLines, lineWidth - leftWidth);
                        }
                    }
                }
            }
            else
            {
                // The single remaining part may wrap across the full line width, and null text is
                // treated as empty.
                var filled = filledObjects.FirstOrDefault(x => x.Item1 != null);
                var lines = WrapLinesIfNecessary(filled.Item1.Text?.TrimStart().TrimEnd() ?? string.Empty, lineWidth, paint);
                allLines.Add(lines);
                Print(canvas, paint, y, lineWidth, defaultFontSize, lines, filled);
            }

            // Resetting the color stops this row's color from leaking into later rows that share
            // the paint.
            paint.Color = SKColors.Black;
            return Task.FromResult(MeasureLinesHeight(paint, allLines));
        }

        private void PrintLines(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize, (PrintObject, SKTextAlign) filledObject, List<List<string>> allLines, float maxWidth)
        {
            // Wrapping happens before Print sets this part's font size, so it uses the paint's
            // size at that moment.
            var lines = WrapLinesIfNecessary(filledObject.Item1.Text.TrimStart().TrimEnd(), maxWidth, paint);
            allLines.Add(lines);
            Print(canvas, paint, y, lineWidth, defaultFontSize, lines, filledObject);
        }

        private void Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize, List<string> lines, (PrintObject, SKTextAlign) item)
        {
            SetFontSize(paint, item.Item1, defaultFontSize);
            SetFontType(paint, item.Item1.FontType);

            // The drawing x is the anchor that matches TextAlign: 0 for left, the midpoint for
            // center and lineWidth for right.
            switch (item.Item2)
            {
                case SKTextAlign.Left:
                    paint.TextAlign = SKTextAlign.Left;
                    PrintLines(canvas, paint, 0, y, lines);
                    break;
                case SKTextAlign.Center:
                    paint.TextAlign = SKTextAlign.Center;
                    PrintLines(canvas, paint, lineWidth / 2, y, lines);
                    break;
                case SKTextAlign.Right:
                    paint.TextAlign = SKTextAlign.Right;
                    PrintLines(canvas, paint, lineWidth, y, lines);
                    break;
            }
        }

        private void SetFontType(SKPaint paint, FontType fontType)
        {
            // Bold is simulated by the paint rather than by choosing a bold typeface. Any other
            // FontType clears it, so bold never carries over to the next part.
            if (fontType == FontType.Bold)
            {
                paint.FakeBoldText = true;
                return;
            }
            paint.FakeBoldText = false;
        }

        private void SetFontSize(SKPaint paint, PrintObject printObject, int defaultFontSize)
        {
            // A part without its own size falls back to the caller's default size.
            var fontSize = printObject.FontSize.HasValue ? printObject.FontSize.Value : defaultFontSize;
            paint.TextSize = fontSize;
        }

        /// <summary>
        /// Returns the largest explicit font size among the row's parts, never smaller than
        /// defaultSize. For example, default 12 with left 10 and right 16 gives 16.
        /// </summary>
        private int GetFontSizeForRow(PrintLineText printLineText, int defaultSize)
        {
            var maxFontSize = defaultSize;
            if (printLineText.Left != null)
            {
                if (printLineText.Left.FontSize.HasValue && printLineText.Left.FontSize.Value > maxFontSize)
                    maxFontSize = printLineText.Left.FontSize.Value;
            }

            if (printLineText.Center != null)
            {
                if (printLineText.Center.FontSize.HasValue && printLineText.Center.FontSize.Value > maxFontSize)
                    maxFontSize = printLineText.Center.FontSize.Value;
            }

            if (printLineText.Right != null)
            {
                if (printLineText.Right.FontSize.HasValue && printLineText.Right.FontSize.Value > maxFontSize)
                    maxFontSize = printLineText.Right.FontSize.Value;
            }

            return maxFontSize;
        }
    }
}
