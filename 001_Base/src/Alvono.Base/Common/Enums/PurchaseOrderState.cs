/*
 * Purchase order states numbered 0 to 5; the default, 0, is Created.
 */
namespace Alvono.Base.Common.Enums
{
    public enum PurchaseOrderState
    {
        Created = 0,
        Sent = 1,
        Confirmed = 2,
        PartiallyDelivered = 3,
        Delivered = 4,
        Closed = 5
    }
}
