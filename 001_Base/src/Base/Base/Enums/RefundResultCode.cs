/*
 * Refund result codes, with OK at 0 and four other outcomes numbered 1 to 4.
 */
namespace Alvono.Base.Base.Enums
{
    public enum RefundResultCode
    {
        OK = 0, OnlyFull = 1, BlockedPayment = 2, AlreadyRefunded = 3, BlockedLines = 4
    }
}
