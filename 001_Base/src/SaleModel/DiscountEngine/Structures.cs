namespace Alvono.SaleModel.DiscountEngine
{
    /// <summary>
    /// No member is 0, so the default value selects neither mode.
    /// </summary>
    public enum DiscountOnDiscountModes
    {
        CalculateFromOriginalPrice = 1,
        CalculateFromDiscountedPrice = 2
    }
}

namespace Alvono.SaleModel.DiscountEngine
{
    public enum MixLevels
    {
        No = 0,                         // have to keep the trigger items in sale,
        Half = 1,                       // free items can be scanned before the trigger items are.
        Full = 2                        // no order matters.
    }

    /// <summary>
    /// None is 0, so an action never set means no additional action.
    /// </summary>
    public enum SaleAdditionalAction
    {
        None = 0,
        BurnPoints = 1,
        EarnPoints = 2,
        BlockCard = 3,
    }

    [System.Obsolete("Promotion types are obsolete use promotion classes instead")]
    public enum SalePromotionTypes
    {
        AutoDiscount = 1,

        MultiSale = 2,

        FreeGift = 3, // Add line with negative amounts of free items 

        DiscountVoucher = 4,

        /// <summary>
        /// 10% discount on ticket from 50 eurross
        /// </summary>
        TicketDiscount = 5,

        ManualDiscount = 6,

        /// <summary>
        /// discount in points
        /// </summary>
        Points = 7
    }

    /// <summary>
    /// These keep the numbers of SalePromotionTypes.TicketDiscount (5) and ManualDiscount (6).
    /// </summary>
    public static class ReservedPromotionClasses
    {
        public const int ManualTicketDiscount = 5; // this class is used for manually inserted ticket discounts

        public const int ManualDiscount = 6; // this class is used for manually inserted discounts
    }

    /// <summary>
    /// Values 1-3 equal VeltaZa TriggerType, which has no 4 or 5. Casting LoyaltyCard or
    /// PackageIndicator to it gives an unnamed value.
    /// </summary>
    public enum TriggerTypes
    {
        BarcodeScan = 1,    // selector have ITEM scope
        BarcodePattern = 2, // selector have Pattern scope
        ManualAction = 3,    // only manual action
        LoyaltyCard = 4,    // selector have SEGMENT scope
        PackageIndicator = 5    // set by a reward or package; matched as its promotion's trigger says
    }
}

namespace Alvono.SaleModel
{
    /// <summary>
    /// The numbers start at 1, so the default 0 names no benefit type.
    /// </summary>
    public enum BenefitTypes
    {
        Perc = 1,

        Amount = 2,

        ForAmount = 3,

        EarnPoints = 4,

        BurnPoints = 5
    }
}
