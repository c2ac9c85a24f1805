/*
 * Purchase list states; Created, at 0, is the only member.
 */
namespace Alvono.Base.Base.Enums
{
    public enum PurchaseListState
    {
        Created = 0,
    }
}
