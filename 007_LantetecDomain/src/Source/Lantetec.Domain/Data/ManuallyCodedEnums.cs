/*
 * Plain enums whose integer values are set explicitly, so reordering members keeps their numbers.
 * MixLevel and TurnoverEntryTypes are the only ones that name 0. In the others, default(T) is an
 * unnamed value.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;

namespace Lantetec.Domain.Data
{
    public enum PromotionTypes
    {
        AutoDiscount = 1,
        MultiSale = 2,
        FreeGift = 3,
        DiscountVoucher = 4,
        TicketDiscount = 5,
        ManualDiscount = 6,
    }

    public enum BenefitType
    {
        Perc = 1,
        Amount = 2,
        ForAmount = 3,
    }

    public enum MixLevel
    {
        No = 0,
        Half = 1,
        Full = 2
    }

    public enum ItemTypes
    {
        Retail = 1,
        /// <summary>
        /// Tourism is 5, and the values 2 to 4 have no member.
        /// </summary>
        Tourism = 5,
    }

    public enum ResellerTypes
    {
        None = 1,
        PreOnline = 2,
        PostOnline = 3,
        PreOffline = 4,
        PostOffline = 5,
        ShopInShop = 6,
        ITB = 7,
        KAS = 8,
        Partner = 9,
    }

    public enum TriggerType
    {
        BarcodeScan = 1,
        BarcodePattern = 2,
        ManualAction = 3,
    }

    public enum BarcodePrintUsageTypes
    {
        PrintGenerated = 1,
        PrintStockBarcode = 2,
        DoNotPrint = 3,
        ExternalApi = 4
    }

    public enum TurnoverEntryTypes
    {
        Sale = 0,
        BalanceSignOn = 1,
        BalanceSignOff = 2,
        BalanceCheck = 3,
        BalanceDeposit = 4,
        BalanceEftDeposit = 5
    }
}
