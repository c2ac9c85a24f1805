/*
 * Lays out a table row by row and wraps each cell to its column width. Columns holds the cells
 * indexed [column][row], and the row count comes from the first column. Each row is drawn at the
 * current y, and y then advances by the tallest wrapped cell. The returned height is the total of
 * those line counts times the paint's final font spacing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineColumnsPrinter : BasePrinterGeneric<PrintLineColumns>
    {
        public override Task<float> Print(PrintLineColumns columns, SKCanvas canvas, SKPaint paint, float y, float lineWidth,
            int defaultFontSize)
        {
            var currentY = y;
            var firstLineHeights = new List<List<string>>();
            // Rows are counted from column 0, so every column needs at least that many cells.
            for (var i = 0; i < columns.Columns[0].Count; i++)
            {
                var currentX = 0f;
                var currentLine = new List<List<string>>();
                for (var j = 0; j < columns.Columns.Count; j++)
                {
                    var paintAlign = GetPaintAlign(columns.Columns[j][i].TextAlign);
                    // The first column starts at x = 0. Middle columns that are not right-aligned
                    // start further right by the previous column's row-0 width share. All other
                    // columns anchor at the right edge.
                    if (j == 0)
                        currentX = 0;
                    else if (j > 0 && j < columns.Columns.Count - 1 && paintAlign != SKTextAlign.Right)
                        currentX += (float)(columns.Columns[j - 1][0].Width / 100) * lineWidth; //We are setting up column for the Second collumn and on
                    else
                        currentX = lineWidth; //We are no longer setting up following column and instead we set ready to print every following column on the right side;

                    // A cell without FontSize uses the default; the size stays on the shared paint
                    // for later cells.
                    paint.TextSize = columns.Columns[j][i].FontSize ?? defaultFontSize;
                    paint.TextAlign = paintAlign;

                    // A zero width falls back to the column's row-0 width, then to an equal share,
                    // e.g. 25% for 4 columns. A 40% share of 512 units gives a maxWidth of 204.8.
                    var columnWidth = (float)(columns.Columns[j][i].Width == 0 ? columns.Columns[j][0].Width : columns.Columns[j][i].Width);
                    if (columnWidth == 0)
                        columnWidth = 100f / columns.Columns.Count;
                    var maxWidth = (lineWidth / 100f) * columnWidth;
                    var linesToPrint = WrapLinesIfNecessary(columns.Columns[j][i].Text, maxWidth, paint); //WrapLines
                    currentLine.Add(linesToPrint);
                    PrintLines(canvas, paint, currentX, currentY, linesToPrint);
                }
                // Keeps the wrapped cell with the most lines for this row; its count feeds the
                // returned height.
                firstLineHeights.Add(currentLine.OrderByDescending(x => x.Count).First());
                // MeasureLinesHeight uses the paint's current TextSize, which is that of the row's
                // last cell.
                currentY += MeasureLinesHeight(paint, currentLine);
            }
            int totalCount = 0;
            foreach (var x in firstLineHeights)
                totalCount += x.Count;
            return Task.FromResult(totalCount * MeasureHeight(paint));
        }
        /// <summary>
        /// Maps the print alignment to SkiaSharp's; any other value falls back to Left.
        /// </summary>
        private static SKTextAlign GetPaintAlign(TextAlign textAlign)
        {
            switch (textAlign)
            {
                case TextAlign.Left:
                    return SKTextAlign.Left;
                case TextAlign.Center:
                    return SKTextAlign.Center;
                case TextAlign.Right:
                    return SKTextAlign.Right;
            }
            return SKTextAlign.Left;
        }
    }
}
