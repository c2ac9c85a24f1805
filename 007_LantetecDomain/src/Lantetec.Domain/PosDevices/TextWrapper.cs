/*
 * Splits text on spaces and fills lines greedily, the first line up to firstLineWidth and later
 * lines up to lineWidth; a word longer than lineWidth is cut into lineWidth-sized pieces. Null or
 * blank text gives an empty list, and runs of spaces count as one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.PosDevices
{
    /// <summary>Breaks a text into lines of at most a given width, at spaces where it can.</summary>
    public static class TextWrapper
    {
        public static List<string> WrapText(string text, int firstLineWidth, int lineWidth)
        {
            var lines = new List<string>();
            var line = "";
            foreach (var word in (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // WrapText("ab cdefgh", 3, 4): "ab" fits in 3; "ab cdefgh" does not, so "ab" is
                // closed; "cdefgh" is cut into "cdef", and "gh" is added at the end.
                var width = lines.Count == 0 ? firstLineWidth : lineWidth;
                var candidate = line.Length == 0 ? word : line + " " + word;
                if (candidate.Length <= width)
                {
                    line = candidate;
                    continue;
                }
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
                line = word;
                // The pieces use lineWidth even when the word starts the first line.
                while (line.Length > lineWidth)
                {
                    lines.Add(line.Substring(0, lineWidth));
                    line = line.Substring(lineWidth);
                }
            }
            if (line.Length > 0)
            {
                lines.Add(line);
            }
            return lines;
        }
    }
}
