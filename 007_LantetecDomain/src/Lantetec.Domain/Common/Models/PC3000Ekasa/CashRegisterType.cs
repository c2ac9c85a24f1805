/*
 * Cash register kinds PORTABLE and STANDARD; PORTABLE, value 0, is the default.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum CashRegisterType
    {
        PORTABLE,
        STANDARD,
    }
}
