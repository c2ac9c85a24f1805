/*
 * Describes one receipt row with up to three text slots, left, center and right, and draws it on a
 * SkiaSharp canvas. Print decides how much width each filled slot may use, wraps each slot's text
 * to that width and draws every slot at the same y with matching alignment. It then returns a
 * height measured from all the slots' wrapped lines together. Font size and bold are set on the
 * shared SKPaint for each slot just before that slot is drawn. The static factories build rows
 * with one or two slots filled.
 */
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvono.Base.PrintObjects
{
    public class PrintLineText : PrintLineBase
    {
        public string Text { get; set; }

        public bool Fill { get; set; }

        public string Color { get; set; }

        public PrintObject Left { get; set; }

        public PrintObject Center { get; set; }

        public PrintObject Right { get; set; }

        /// <summary>
        /// A row with all three slots null draws nothing. Text, Fill and Color play no part in this
        /// test.
        /// </summary>
        public bool IsEmpty => Left == null && Center == null && Right == null;

        /// <summary>
        /// Sets only Text, so FontSize stays null and Print falls back to the caller's default
        /// size.
        /// </summary>
        public static PrintLineText CreateCenter(string text) => new PrintLineText { Center = new PrintObject { Text = text } };

        public static PrintLineText CreateCenter(string text, int fontSize, FontType fontType = FontType.Normal, TextAlign textAlign = TextAlign.Center)
        {
            return new PrintLineText
            {
                Center = new PrintObject
                {
                    Text = text,
                    FontSize = fontSize,
                    FontType = fontType,
                    TextAlign = textAlign
                }
            };
        }

        /// <summary>
        /// Returns a List&lt;PrintLineText&gt;, whereas FormatLeft returns a
        /// List&lt;PrintLineBase&gt;. Because List&lt;T&gt; is invariant, a caller expecting one of
        /// these types cannot take the other list directly.
        /// </summary>
        public static List<PrintLineText> FormatCenter(string text) => new List<PrintLineText>
        {
            CreateCenter(text)
        };
        public static PrintLineText CreateLeft(string text) => new PrintLineText { Left = new PrintObject { Text = text } };

        public static PrintLineText CreateLeft(string text, int fontSize, FontType fontType = FontType.Normal, TextAlign textAlign = TextAlign.Left)
        {
            return new PrintLineText
            {
                Left = new PrintObject
                {
                    Text = text,
                    FontSize = fontSize,
                    FontType = fontType,
                    TextAlign = textAlign
                }
            };
        }

        public static List<PrintLineBase> FormatLeft(string text) => new List<PrintLineBase>
        {
            CreateLeft(text)
        };

        public static PrintLineText CreateRight(string text) => new PrintLineText { Right = new PrintObject { Text = text } };

        /// <summary>
        /// Fills both side slots, which sends the row through the left/right width split in Print.
        /// </summary>
        public static PrintLineText CreateLeftRight(string left, string right) => new PrintLineText { Left = new PrintObject { Text = left }, Right = new PrintObject { Text = right } };

        /// <summary>
        /// Returns 0 for an empty row without touching the canvas. All work is done synchronously,
        /// and the result is wrapped in a completed task.
        /// </summary>
        public override Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            if (IsEmpty)
                return Task.FromResult(0f);

            // Keeps only the non-null slots, in left, center, right order, each paired with the
            // Skia alignment used to place it.
            var filledObjects = new List<(PrintObject printObject, SKTextAlign align)>
                {
                    (Left, SKTextAlign.Left),
                    (Center, SKTextAlign.Center),
                    (Right, SKTextAlign.Right)
                }
                .Where(x => x.printObject != null)
                .ToList();

            // Gathers every slot's wrapped lines, so the returned height is measured from all
            // slots together and not just from the last one drawn.
            var allLines = new List<List<string>>();

            // With three slots, each wraps into a third of the width, for example 100 of a
            // 300-wide line.
            if (filledObjects.Count == 3)
            {
                // we have 3, just separate the list
                foreach (var filledObject in filledObjects)
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, filledObject, allLines, lineWidth / 3);
            }
            else if (filledObjects.Count == 2)
            {
                // Center plus one side: each slot still wraps into a third of the width, with the
                // side slot drawn first and the center second.
                if (filledObjects.Any(x => x.align == SKTextAlign.Center))
                {
                    // special case
                    var first = filledObjects.First(x => x.align != SKTextAlign.Center);
                    // print the side object first
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, first, allLines, lineWidth / 3);

                    // then print the middle
                    var second = filledObjects.First(x => x.align == SKTextAlign.Center);
                    PrintLines(canvas, paint, y, lineWidth, defaultFontSize, second, allLines, lineWidth / 3);
                }
                else
                {
                    // filled left and right:
                    // Get objects and measure width
                    var leftObject = filledObjects.First(x => x.align == SKTextAlign.Left);
                    var rightObject = filledObjects.First(x => x.align == SKTextAlign.Right);

                    // Both sides get equal halves when both texts are wider than the whole line or
                    // both fit in half of it. Otherwise their measured widths decide. Example with
                    // width 300: widths of 400 and 350, or of 120 and 100, both give 150 to each
                    // side.
                    if ((MeasureWidth(paint, leftObject.printObject.Text) > lineWidth
                        && MeasureWidth(paint, rightObject.printObject.Text) > lineWidth)
                        || (MeasureWidth(paint, leftObject.printObject.Text) < lineWidth / 2
                        && MeasureWidth(paint, rightObject.printObject.Text) < lineWidth / 2))
                    {
                        // no need for intelligence, we split the list in two
                        PrintLines(canvas, paint, y, lineWidth, defaultFontSize, leftObject, allLines, lineWidth / 2);
                        PrintLines(canvas, paint, y, lineWidth, defaultFontSize, rightObject, allLines, lineWidth / 2);

                    }
                    else
                    {
                        // one is bigger than the other, divide the width by their measured sizes
                        var leftOccupation = MeasureWidth(paint, leftObject.printObject.Text);
                        var rightOccupation = MeasureWidth(paint, rightObject.printObject.Text);
                        // The narrower text gets exactly its measured width and the wider one gets
                        // the rest. Example with width 300: left 200 and right 80 give left 220
                        // and right 80. Equal widths go to the else branch, where left keeps its
                        // own width and right takes the remainder.
                        if (leftOccupation > rightOccupation)
                        {
                            // left is wider, it gets the width that right leaves
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, leftObject, allLines, lineWidth - rightOccupation);
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, rightObject, allLines, rightOccupation);
                        }
                        else
                        {
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, leftObject, allLines, leftOccupation);
                            PrintLines(canvas, paint, y, lineWidth, defaultFontSize, rightObject, allLines, lineWidth - leftOccupation);
                        }
                    }
                }
            }
            else
            {
                // only one object, print it with the full width
                var filledObject = filledObjects.FirstOrDefault(x => x.printObject != null);
                // Exactly one slot can reach this branch, since IsEmpty has already returned for
                // zero slots. It wraps to the full line width.
                var lines = WrapLinesIfNecessary(filledObject.printObject.Text, lineWidth, paint);
                allLines.Add(lines);
                Print(canvas, paint, y, lineWidth, defaultFontSize, lines, filledObject);
            }

            return Task.FromResult(MeasureLinesHeight(paint, allLines));
        }

        private void PrintLines(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize, (PrintObject printObject, SKTextAlign align) filledObject, List<List<string>> allLines, float maxWidth)
        {
            var lines = WrapLinesIfNecessary(filledObject.printObject.Text, maxWidth, paint);
            allLines.Add(lines);
            Print(canvas, paint, y, lineWidth, defaultFontSize, lines, filledObject);
        }

        /// <summary>
        /// Font settings are applied to the shared paint right before drawing, so one slot's size
        /// and bold do not carry into the next. The x anchor matches the alignment: 0 for left,
        /// lineWidth / 2 for center and lineWidth for right. paint.TextAlign tells Skia which edge
        /// or middle of the text sits at that x.
        /// </summary>
        private void Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize, List<string> lines, (PrintObject printObject, SKTextAlign align) item)
        {
            SetFontSize(paint, item.printObject, defaultFontSize);
            SetFontType(paint, item.printObject.FontType);

            switch (item.align)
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

        /// <summary>
        /// Any FontType other than Bold clears FakeBoldText, so bold set for an earlier slot is
        /// always reset here.
        /// </summary>
        private void SetFontType(SKPaint paint, FontType fontType)
        {
            switch (fontType)
            {
                case FontType.Bold:
                    paint.FakeBoldText = true;
                    break;
                default:
                    paint.FakeBoldText = false;
                    break;
            }
        }

        private void SetFontSize(SKPaint paint, PrintObject printObject, int defaultFontSize)
        {
            // A null FontSize falls back to the row default. With a default of 12, FontSize 16
            // draws at 16 and a null FontSize draws at 12.
            var fontSize = printObject.FontSize.HasValue ? printObject.FontSize.Value : defaultFontSize;

            paint.TextSize = fontSize;
        }

        /// <summary>
        /// Returns the largest FontSize set on any slot, never less than defaultSize. Null slots
        /// and unset sizes are skipped. Example: default 12, left 10 and right 16 give 16.
        /// </summary>
        private int GetFontSizeForRow(PrintLineText printLineText, int defaultSize)
        {
            int result = defaultSize;
            if (printLineText.Left != null)
            {
                if (printLineText.Left.FontSize.HasValue)
                {
                    if (printLineText.Left.FontSize.Value > result)
                    {
                        result = printLineText.Left.FontSize.Value;
                    }
                }
            }

            if (printLineText.Center != null)
            {
                if (printLineText.Center.FontSize.HasValue)
                {
                    if (printLineText.Center.FontSize.Value > result)
                    {
                        result = printLineText.Center.FontSize.Value;
                    }
                }
            }

            if (printLineText.Right != null)
            {
                if (printLineText.Right.FontSize.HasValue)
                {
                    if (printLineText.Right.FontSize.Value > result)
                    {
                        result = printLineText.Right.FontSize.Value;
                    }
                }
            }

            return result;
        }
    }
}
