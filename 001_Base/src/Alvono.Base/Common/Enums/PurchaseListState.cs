/*
 * States of a purchase list; only Created (0) exists, which is also the default.
 */
namespace Alvono.Base.Common.Enums
{
    public enum PurchaseListState
    {
        Created = 0
    }
}
