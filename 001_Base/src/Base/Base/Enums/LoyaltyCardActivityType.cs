/*
 * Loyalty card activity kinds; no member has 3, so Deactivate is 4.
 */
namespace Alvono.Base.Base.Enums
{
    public enum LoyaltyCardActivityType
    {
        Activate = 0, Burn = 1, Earn = 2, Deactivate = 4, EarnAfterRefund = 5
    }
}
