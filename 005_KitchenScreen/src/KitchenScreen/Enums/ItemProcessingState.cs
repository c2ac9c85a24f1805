/*
 * Lists an item's processing states, numbered from 1 so that 0 matches no state.
 */
namespace KitchenScreen.Enums
{
    public enum ItemProcessingState
    {
        New = 1,
        Preparing = 2,
        Closed = 3,
        Removed = 4,
        Refunded = 5,
        Stopped = 6
    }
}
