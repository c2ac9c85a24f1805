/*
 * Provides the measuring and text layout helpers shared by the concrete line printers. Widths come
 * from SkiaSharp text bounds and heights from the paint's FontSpacing, so printers advance in
 * multiples of one font spacing. WrapLinesIfNecessary splits text to fit a width, PrintLines draws
 * the pieces one spacing apart, and MeasureLinesHeight gives the height of the tallest column.
 * BasePrinterGeneric adds the typed Print method that PrinterFactory dispatches to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Alvono.Base.PrintObjects;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public abstract class BasePrinter
    {
        /// <summary>
        /// Measures a row of printWidthChars zero digits, e.g. "000" for 3, as an estimate of that
        /// many characters' width.
        /// </summary>
        public static float MeasureRowWidth(int printWidthChars, int fontSize)
        {
            var paint = CreateDefaultPaint(fontSize);
            var textBounds = new SKRect();
            paint.MeasureText(string.Join(string.Empty, (Enumerable.Range(0, printWidthChars).Select(x => 0.ToString()))), ref textBounds);
            return textBounds.Size.Width;
        }
        /// <summary>
        /// Every call returns a new paint, which the caller owns and disposes.
        /// </summary>
        public static SKPaint CreateDefaultPaint(int fontSize)
        {
            return new SKPaint
            {
                Typeface = SKTypeface.FromFamilyName("SansSerif"),
                Color = SKColors.Black,
                TextAlign = SKTextAlign.Left,
                TextSize = fontSize
            };
        }
        /// <summary>
        /// FontSpacing is the recommended distance between baselines, so it serves as one line's
        /// height.
        /// </summary>
        protected static float MeasureHeight(SKPaint paint)
        {
            return paint.FontSpacing;
        }
        protected static float MeasureWidth(SKPaint paint, string text)
        {
            var textBounds = new SKRect();
            paint.MeasureText(text, ref textBounds);
            return textBounds.Size.Width;
        }
        /// <summary>
        /// Returns an empty list if not even one character fits. Multi-word text is packed word by
        /// word. A single word is cut at the character count BreakText reports, and the rest is
        /// wrapped recursively.
        /// </summary>
        protected static List<string> WrapLinesIfNecessary(string text, float maxWidth, SKPaint paint)
        {
            var lines = new List<string>();

            if (MeasureWidth(paint, text) > maxWidth)
            {
                var lenText = paint.BreakText(text, maxWidth);
                if (lenText == 0)
                    return lines;

                var words = text.Split(' ');
                if (words.Count() > 1)
                {
                    var nextLine = new System.Text.StringBuilder();
                    foreach (var word in words)
                    {
                        // Measures the word together with the current line and a trailing space
                        // against maxWidth.
                        if (MeasureWidth(paint, (word + nextLine) + " ") <= maxWidth)
                        {
                            nextLine.Append(word + " ");
                        }
                        else
                        {
                            // A line with content is closed without its trailing space, and the
                            // overflowing word becomes its own line, so the next word starts
                            // fresh. A word that is too wide on an empty line is added unsplit.
                            if (nextLine.Length - 1 >= 0)
                            {
                                lines.Add(nextLine.ToString(0, nextLine.Length - 1));
                                lines.Add(word);
                                nextLine.Clear();
                            }
                            else
                            {
                                lines.Add(word);
                            }
                        }
                    }
                    // The last pending words are added with their trailing space kept.
                    if (nextLine.Length > 0)
                    {
                        lines.Add(nextLine.ToString());
                        nextLine.Clear();
                    }
                }
                else
                {
                    // If BreakText fits 10 of 25 characters, the first 10 form a line and the
                    // remaining 15 are wrapped again.
                    lines.Add(text.Substring(0, (int)lenText));
                    lines.AddRange(WrapLinesIfNecessary(text.Substring((int)lenText, (int)(text.Length - lenText)), maxWidth, paint));
                }
            }
            else
            {
                lines.Add(text);
            }
            return lines;
        }
        /// <summary>
        /// Draws each string with its baseline one font spacing below the previous one, starting at
        /// y.
        /// </summary>
        protected void PrintLines(SKCanvas canvas, SKPaint paint, float x, float y, List<string> lines)
        {
            var currentY = 0f;
            for (var i = 0; i < lines.Count; i++)
            {
                canvas.DrawText(lines[i], x, y + currentY, paint);
                currentY += MeasureHeight(paint);
            }
        }
        /// <summary>
        /// Returns the tallest column's line count times one font spacing; the list must not be
        /// empty, because First throws on an empty sequence.
        /// </summary>
        protected float MeasureLinesHeight(SKPaint paint, List<List<string>> lines)
        {
            return lines.OrderByDescending(x => x.Count).Select(x => x.Count).First() * MeasureHeight(paint);
        }
    }
    /// <summary>
    /// Typed contract: draws one line at y and returns how far the caller should move down.
    /// </summary>
    public abstract class BasePrinterGeneric<T> : BasePrinter where T : PrintLineBase
    {
        public abstract Task<float> Print(T printObject, SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize);
    }
}
