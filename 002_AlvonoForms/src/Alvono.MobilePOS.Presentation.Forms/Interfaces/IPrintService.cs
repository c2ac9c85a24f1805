/*
 * Printer contract that mixes text output with an int alignment defaulting to 0, column text and
 * barcode output, and alignment, font, size and line wrap setters, with calls that print a whole
 * list of print lines or raw bytes and one that updates firmware.
 */
using System.Collections.Generic;
using Alvono.Base.PrintObjects;

namespace Alvono.Forms.Interfaces
{
    public interface IPrintService
    {
        void Print(string text, int align = 0);
        void PrintLine(string text, int align = 0);

        void PrintColumnsText(string[] colsText, int[] colsWidth, int[] colsAlign);
        void PrintColumnsString(string[] colsText, int[] colsWidth, int[] colsAlign);
        void PrintBarcode(string data, int symbology, int height, int width, int textposition);
        void SetAlignment(int alignment);
        void SetFontName(string typeface);
        void SetFontSize(float fontSize);
        void LineWrap(int lineWrap);
        void UpdateFirmware();
        void PrintLines(List<PrintLineBase> lines);
        void Print(byte[] bytes);
    }
}
