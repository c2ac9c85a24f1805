/*
 * Text plus optional font type, size and alignment for one printable element.
 */
namespace Alvono.Base.PrintObjects
{
    public class PrintObject
    {
        public string Text { get; set; }
        public FontType FontType { get; set; }
        /// <summary>
        /// Null means the caller's default font size is used when the column is printed.
        /// </summary>
        public int? FontSize { get; set; }
        public TextAlign TextAlign { get; set; }
    }
}
