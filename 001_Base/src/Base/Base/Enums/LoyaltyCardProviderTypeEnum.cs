/*
 * Loyalty card providers, numbered 1 to 4, with no member for 0.
 */
namespace Alvono.Base.Base.Enums;

public enum LoyaltyCardProviderTypeEnum
{
    Lantetec = 1,       
    Piggy = 2,       
    Intersolve = 3,  
    FenritixECards = 4,
}
