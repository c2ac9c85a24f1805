/*
 * Special regulation codes PDP, OOD, CK, PT, UD and ZPS.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum SpecialRegulationType
    {
        PDP,
        OOD,
        CK,
        PT,
        UD,
        ZPS,
    }
}
