/*
 * Stock list states, numbered 0 to 3, with Created as the default.
 */
namespace Alvono.Base.Base.Enums
{
    public enum StockListState
    {
        Created = 0, Modified = 1, Confirmed = 2, Processed = 3
    }
}
