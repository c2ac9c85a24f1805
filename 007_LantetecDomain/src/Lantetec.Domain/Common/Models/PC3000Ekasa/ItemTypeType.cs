/*
 * Item kinds from SALE, which is value 0 and the default, through VOUCHER.
 */
namespace Lantetec.Domain.Models.PC3000Ekasa
{
    public enum ItemTypeType
    {
        SALE,
        PACKING_REFUND,
        REFUND,
        UPDATE,
        DISCOUNT,
        DEPOSIT,
        VOUCHER,
    }
}
