/*
 * VAT rate choices VAT_0, VAT_10 and VAT_20; VAT_0 is the default.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum VatRateType
    {
        VAT_0,
        VAT_10,
        VAT_20,
    }
}
