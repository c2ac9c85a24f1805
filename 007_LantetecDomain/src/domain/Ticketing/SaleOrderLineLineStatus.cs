/*
 * Initial takes 0 implicitly, followed by Modified at 1 and Cancelled at 9.
 */
namespace Lantetec.Domain.Ticketing;

public enum SaleOrderLineLineStatus
{
    Initial,

    Modified = 1,

    Cancelled = 9
}
