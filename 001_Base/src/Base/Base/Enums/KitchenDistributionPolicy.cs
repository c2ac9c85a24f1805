/*
 * Kitchen distribution choices, with POS at 0, the value an unset field holds.
 */
namespace Alvono.Base.Base.Enums;

public enum KitchenDistributionPolicy
{
    POS = 0,
    BOS = 1,
    SendKitchenTicketsViaCloud = 2
}
