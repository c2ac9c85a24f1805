/*
 * Initial, Open and Closed take 0 to 2 implicitly, and Cancelled jumps to 9.
 */
namespace Lantetec.Domain.Ticketing;

public enum SalesOrderOrderStatus
{
    Initial,

    Open,

    Closed,

    Cancelled = 9
}
