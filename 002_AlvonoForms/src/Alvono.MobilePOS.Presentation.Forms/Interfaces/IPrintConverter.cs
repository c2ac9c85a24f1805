/*
 * Converts a list of print lines into image bytes for the given paper width and font size.
 */
using System.Collections.Generic;
using Alvono.Base.PrintObjects;

namespace Alvono.Forms.Interfaces
{
    public interface IPrintConverter
    {
        byte[] ConvertToImage(List<PrintLineBase> printLines, int printerPaperWidth, int printerFontSize);
    }
}
