/*
 * Lays out a table of text cells across the line width and wraps each cell to its column's share.
 * Columns is indexed column first, then row, and rows are driven by the first column's count, so
 * every column needs at least that many cells. Widths are percentages of lineWidth. Each row
 * advances y by its tallest wrapped cell, and the returned height adds up those tallest line
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    public class PrintLineColumns : PrintLineBase
    {
        public List<List<PrintColumn>> Columns { get; set; }
        
        public PrintLineColumns()
        {
            Columns = new List<List<PrintColumn>>();
        }

        public override Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            var yPosition = y;

            var allLines = new List<List<string>>();

            for (var i = 0; i < Columns[0].Count; i++)
            {
                var xPosition = 0f;

                var lines = new List<List<string>>();
                
                for (var c = 0; c < Columns.Count; c++)
                {
                    // Placement: the first column starts at 0, a middle column that isn't
                    // right-aligned starts after the previous column's width, and the last column
                    // or a right-aligned middle one is anchored at lineWidth.
                    var columnAlign = GetPaintAlign(Columns[c][i].TextAlign);

                    if (c == 0)
                    {
                        xPosition = 0;
                    }
                    else if (c > 0 && c < Columns.Count - 1 && columnAlign != SKTextAlign.Right)
                    {
                        // Offsets use the first row's widths, e.g. on a 400 px line a first column
                        // of 50 puts the second column at x = 200.
                        xPosition += (float) ((Columns[c - 1][0].Width / 100) * (decimal) lineWidth);
                    }
                    else
                    {
                        xPosition = lineWidth;
                    }

                    paint.TextSize = Columns[c][i].FontSize ?? defaultFontSize;
                    paint.TextAlign = columnAlign;

                    // A zero width in this row falls back to the column's first-row width.
                    var colWidth = (float)(Columns[c][i].Width == 0 ? Columns[c][0].Width : Columns[c][i].Width);

                    if (colWidth == 0)
                    {
                        colWidth = lineWidth / Columns.Count;
                    }

                    // Percentage to pixels: lineWidth 384 and width 25 give 96 px.
                    var widthInPixels = lineWidth / 100 * colWidth;
                    var wrappedLines = WrapLinesIfNecessary(Columns[c][i].Text, widthInPixels, paint);

                    lines.Add(wrappedLines);

                    PrintLines(canvas, paint, xPosition, yPosition, wrappedLines);
                }

                allLines.Add(lines.OrderByDescending(x => x.Count).First());

                // Row height uses the paint as left by the last column, so its text size decides
                // the spacing.
                yPosition += MeasureLinesHeight(paint, lines);
            }

            var result = 0;
            
            foreach (var line in allLines)
            {
                result += line.Count;
            }

            return Task.FromResult(result * MeasureHeight(paint));
        }

        private SKTextAlign GetPaintAlign(TextAlign textAlign)
        {
            switch (textAlign)
            {
                case TextAlign.Center: return SKTextAlign.Center;
                case TextAlign.Right: return SKTextAlign.Right;
                default: return SKTextAlign.Left;
            }
        }
    }
}
