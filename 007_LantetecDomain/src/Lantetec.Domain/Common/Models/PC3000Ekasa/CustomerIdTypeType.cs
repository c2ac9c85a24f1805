/*
 * Customer id kinds, kept as the bare codes ICO, DIC, IC_DPH and INE.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum CustomerIdTypeType
    {
        ICO,
        DIC,
        IC_DPH,
        INE,
    }
}
