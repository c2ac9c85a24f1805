/*
 * Writes printer output to files in the app's local folder instead of to a device. Text calls
 * (Print, PrintLine, PrintColumns, PrintBarcode and the line objects in PrintLines) all go through
 * WriteToFile, which appends to one text file per day. Raw byte jobs go through PrintAsync into a
 * separate PNG file per second. Alignment, font and wrap settings have no effect, and column
 * widths and alignments are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.UWP;
using Windows.Storage;
using GallaVel.UWP.DependencyServices;
using System.IO;

namespace GallaVel.UWP.DependencyServices
{
    public class PrintServiceToFile : IPrintService
    {
        public PrintServiceToFile()
        {
        }

        /// <summary>
        /// Blocks the caller until the append finishes, so successive lines reach the file in call
        /// order. Any exception is caught and dropped, so a failed write still returns normally.
        /// </summary>
        private void WriteToFile(string text)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The name carries only a two-digit year, the month and the day, so every call
                    // on the same day appends to the same file.
                    var fileName = "Print_" + DateTime.Now.ToString("yyMMdd") + ".txt";                    
                    var printFolder = ApplicationData.Current.LocalFolder;
                    var file = await printFolder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists) ??
                                    await printFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                    await FileIO.AppendTextAsync(file, text);
                    
                }
                catch (Exception)
                {
                }
            }).Wait();
        }

        public void LineWrap(int lineWrap)
        {
        }

        public void PrintColumns(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
            // Null or empty column arrays write nothing, not even an empty line.
            if (colsText == null || !colsText.Any())
                return;

            // Widths and alignments are dropped, and string.Join turns null entries into empty
            // text, so {"A", null, "C"} becomes "A||C".
            var builder = string.Join('|', colsText);
            Print(builder);
        }

        public void Print(string text, int align = 0)
        {            
            WriteToFile(text + Environment.NewLine);
        }

        public void PrintBarcode(string data, int symbology, int height, int width, int textposition)
        {
            WriteToFile($"Barcode: data={data}, symbology={symbology}");
        }

        public void PrintColumnsString(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
        }

        public void PrintColumnsText(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
        }

        public void PrintLine(string text, int align = 0)
        {
            WriteToFile(text + Environment.NewLine);
        }

        public void PrintLines(List<PrintLineBase> lines)
        {
            foreach (var line in lines)
            {
                switch (line)
                {
                    case PrintLineEmpty emptyLine:
                        {
                            // Each of the Count empty lines becomes a bare newline; a Count of
                            // zero or less writes nothing.
                            for (var i = 0; i < emptyLine.Count; i++)
                                Print("");
                        }
                        break;

                    case PrintLineText textLine:
                        {
                            if (!string.IsNullOrEmpty(textLine.Text))
                            {
                                var data = textLine.Text;

                                // Fill repeats only the first character 32 times, so "-" and "-="
                                // both give a row of 32 dashes.
                                if (textLine.Fill)
                                    data = new string(textLine.Text.ToCharArray()[0], 32);
                                Print(data);
                            }
                            else
                            {
                                // A line without its own text joins its left, center and right
                                // parts instead; a missing part yields an empty field between the
                                // separators.
                                PrintColumns(
                                    new [] { textLine.Left?.Text, textLine.Center?.Text, textLine.Right?.Text },
                                    new[] { 11, 11, 11 },
                                    new[] { (int)Alignment.LEFT, (int)Alignment.CENTER, (int)Alignment.RIGHT });
                            }
                        }
                        break;

                    case PrintLineBitmap printLine:
                        {
                            // Only the bitmap line's Text is recorded, as a barcode summary;
                            // PrintBarcode here does not use the size arguments.
                            PrintBarcode((printLine).Text, 0, 300, 300, 0);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetAlignment(int alignment)
        {
        }

        public void SetFontName(string typeface)
        {
        }

        public void SetFontSize(float fontSize)
        {
        }

        public void UpdateFirmware()
        {
        }

        public void Print(byte[] bytes)
        {
            // Blocks until the image is written, and the returned path is discarded.
            PrintAsync(bytes).Wait();
        }

        public async Task<string> PrintAsync(byte[] bytes)
        {
            try
            {
                // The name is precise to the second, so two jobs in the same second open the same
                // file and the second write replaces its contents.
                var fileName = $"Print_{DateTime.Now:yyMMddHHmmss}.png";
                var printFolder = ApplicationData.Current.LocalFolder;
                var file = await printFolder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists) ??
                                await printFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                await FileIO.WriteBytesAsync(file, bytes);

                var imagePath = file.Path;
                return imagePath;
            }
            catch (Exception)
            {
            }
            // Reached only when creating or writing the file threw, so callers get null instead of
            // a path.
            return null;
        }
    }
}
