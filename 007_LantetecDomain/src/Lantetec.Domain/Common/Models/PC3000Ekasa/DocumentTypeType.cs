/*
 * Document type codes PD, UF, ND, VY and VK, kept as bare names.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum DocumentTypeType
    {
        PD,
        UF,
        ND,
        VY,
        VK,
    }
}
