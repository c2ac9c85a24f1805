/*
 * Seller id kinds, kept as the bare codes DIC and IC_DPH.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum SellerIdTypeType
    {
        DIC,
        IC_DPH,
    }
}
