/*
 * Data holder for a single printable column, adding a width to the text fields it inherits.
 */
namespace Alvono.Base.PrintObjects
{
    public class PrintColumn : PrintObject
    {
        public decimal Width { get; set; }
    }
}
