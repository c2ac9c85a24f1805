/*
 * Lists the kinds of record an export can carry. Only User is given a number, 1, and each later
 * member counts up from it, so Item is 2 and ItemGroup is 3.
 */
namespace Alvono.Base.Enum
{
    public enum FenritixExportRecordType
    {
        User = 1, Item, ItemGroup, ItemSubGroup, ItemBrand, ItemTag, ItemTagMap, ItemPrice, ItemImage, Location, DeviceSettingOverview, 
        Promotion, Floor, DeviceMenuConfiguration, ReceiptConfiguration, ItemAddon, ItemTicketInfo, 
        ItemVariants, ItemComponents, PromotionSetting, VatGroup, Device, ItemFormSchema, Currency, VmrGroup, VmrRate, Customer, PriceLine, 
        Airport, Flight, Order, SaleChannel, LocationGroup, PackageDeposit, LoyaltyCardSchema, AgeGroup, PaymentType,
        BocaTemplate, PromotionClass,
        ClosingDayRecord
    }

}
