/*
 * Base type for lines drawn onto a SkiaSharp canvas, plus static factories that build the common
 * line kinds and text helpers shared by subclasses. Subclasses override Print to draw at vertical
 * position y and return a height, using MeasureHeight, WrapLinesIfNecessary, PrintLines and
 * MeasureLinesHeight to lay out multi-line text. All vertical spacing comes from the paint's
 * FontSpacing, so it follows whatever text size the caller set on the paint.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    public class PrintLineBase
    {
        /// <summary>
        /// Draws nothing and hands back the incoming y unchanged; subclasses replace this.
        /// </summary>
        public virtual Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            return Task.FromResult(y);
        }

        public static List<PrintLineBase> FormatEmptyLines(int count)
        {
            return new List<PrintLineBase>
            {
                EmptyLines(count)
            };
        }

        public static PrintLineBase EmptyLines(int count)
        {
            return new PrintLineEmpty(count);
        }

        public static PrintLineBase FormatTwoColumns(string left, string right, FontType fontType = FontType.Normal)
        {
            return new PrintLineText
            {
                Left = new PrintObject
                {
                    Text = left,
                    FontType = fontType
                },
                Right = new PrintObject
                {
                    Text = right,
                    FontType = fontType
                }
            };
        }
        
        public static PrintLineBase FormatTwoColumns(string left, string right, int fontSize, FontType fontType = FontType.Normal)
        {
            return new PrintLineText
            {
                Left = new PrintObject {Text = left, FontSize = fontSize, FontType = fontType},
                Right = new PrintObject {Text = right, FontSize = fontSize, FontType = fontType}
            };
        }

        /// <summary>
        /// Measures a run of printWidthChars zero characters at the given size, e.g. 32 gives the
        /// width of "000…0" with 32 digits, so a character-count paper width can be turned into
        /// pixels.
        /// </summary>
        public static float MeasureRowWidth(int printWidthChars, int fontSize)
        {
            SKPaint paint = CreateDefaultPaint(fontSize);
            SKRect rect;
            rect = default(SKRect);
            paint.MeasureText(string.Join(string.Empty, Enumerable.Range(0, printWidthChars).Select(x => 0.ToString())), ref rect);
            return rect.Size.Width;
        }

        /// <summary>
        /// A new paint is created on every call, black, left-aligned, using the SansSerif family at
        /// the given text size.
        /// </summary>
        public static SKPaint CreateDefaultPaint(int fontSize)
        {
            return new SKPaint()
            {
                Typeface = SKTypeface.FromFamilyName("SansSerif"),
                Color = SKColors.Black,
                TextAlign = SKTextAlign.Left,
                TextSize = fontSize
            };
        }

        /// <summary>
        /// FontSpacing is the paint's recommended baseline-to-baseline distance, so every height
        /// here scales with the current TextSize.
        /// </summary>
        protected float MeasureHeight(SKPaint paint)
        {
            return paint.FontSpacing;
        }

        protected float MeasureWidth(SKPaint paint, string text)
        {
            SKRect rect;
            rect = default(SKRect);
            paint.MeasureText(text, ref rect);
            return rect.Size.Width;
        }

        /// <summary>
        /// Text that fits maxWidth comes back as one line; if BreakText reports that not even one
        /// character fits, the result is an empty list and nothing is drawn.
        /// </summary>
        protected List<string> WrapLinesIfNecessary(string text, float maxWidth, SKPaint paint)
        {
            var lines = new List<string>();

            if (MeasureWidth(paint, text) > maxWidth)
            {
                long charsFittedInWidth = paint.BreakText(text, maxWidth);

                if (charsFittedInWidth == 0)
                {
                    return lines;
                }
                
                // With several words the split is greedy: words collect in the buffer while they
                // still fit, and a word that doesn't fit flushes the buffer (minus its trailing
                // space) and then becomes a line by itself, even if it is wider than maxWidth.
                var words = text.Split(' ');

                if (words.Count() > 1)
                {
                    var stringBuilder = new StringBuilder();

                    foreach (var word in words)
                    {
                        if (MeasureWidth(paint, $"{word}{stringBuilder} ") <= maxWidth)
                        {
                            stringBuilder.Append($"{word} ");
                        }
                        else
                        {
                            if (stringBuilder.Length > 0) lines.Add(stringBuilder.ToString(0, stringBuilder.Length-1));
                            lines.Add(word);
                            stringBuilder.Clear();
                        }
                    }

                    if (stringBuilder.Length > 0)
                    {
                        // The last buffered line keeps its trailing space.
                        lines.Add(stringBuilder.ToString());
                        stringBuilder.Clear();
                    }
                }
                else
                {
                    // A single overlong word is cut at the BreakText count and the rest is wrapped
                    // recursively; if 4 characters fit, "ABCDEFGHIJ" becomes "ABCD", "EFGH", "IJ".
                    lines.Add(text.Substring(0, (int)charsFittedInWidth));
                    lines.AddRange(WrapLinesIfNecessary(text.Substring((int)charsFittedInWidth, (int)(text.Length - charsFittedInWidth)), maxWidth, paint));
                }
            }
            else
            {
                lines.Add(text);
            }

            return lines;
        }

        /// <summary>
        /// Each line is drawn with y as its baseline, and every following line sits one FontSpacing
        /// lower.
        /// </summary>
        protected void PrintLines(SKCanvas canvas, SKPaint paint, float x, float y, List<string> lines)
        {
            var lineHeight = 0f;
            
            for (var i = 0; i < lines.Count; i++)
            {
                canvas.DrawText(lines[i], x, y + lineHeight, paint);

                lineHeight += MeasureHeight(paint);
            }
        }

        /// <summary>
        /// The height of a set of wrapped cells is the tallest cell's line count times FontSpacing;
        /// First throws if the outer list is empty.
        /// </summary>
        protected float MeasureLinesHeight(SKPaint paint, List<List<string>> lines)
        {
            return lines.OrderByDescending(x => x.Count)
                .Select(x => x.Count)
                .First() * MeasureHeight(paint);
        }
    }
}
