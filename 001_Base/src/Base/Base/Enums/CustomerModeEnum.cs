/*
 * Whether a sale needs a customer, a loyalty card, or neither.
 */
namespace Alvono.Base.Base.Enums;

public enum CustomerModeEnum
{
    None = 0,
    CustomerNeeded = 1,
    LoyaltyCardNeeded = 2
}
