/*
 * Manual, Advice or Terminal origin of a purchase list line, numbered 0 to 2.
 */
namespace Alvono.Base.Common.Enums
{
    public enum PurchaseListLineSource
    {
        Manual = 0,
        Advice = 1,
        Terminal = 2
    }
}
