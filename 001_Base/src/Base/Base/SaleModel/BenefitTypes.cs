/*
 * Kinds of promotion benefit, numbered 1 to 5, including earning and burning points.
 */
namespace Alvono.Base.SaleModel;

public enum BenefitTypes
{
   Perc = 1, Amount = 2, ForAmount = 3, EarnPoints = 4, BurnPoints = 5
}
