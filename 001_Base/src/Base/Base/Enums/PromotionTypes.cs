namespace Alvono.Base.Base.Enums;

public enum PromotionTypes
{
    /// <summary>
    /// TicketDiscount (5) and ManualDiscount (6) carry the same numbers as
    /// ReservedPromotionClasses.ManualTicketDiscount and ReservedPromotionClasses.ManualDiscount.
    /// </summary>
    AutoDiscount = 1,       // Auto discount per line
    MultiSale = 2,          // Koop X voor ...
    FreeGift = 3,           // Gratis regel toevoegen
    DiscountVoucher = 4,    // Ingenomen elektronisch geschenk
    TicketDiscount = 5,     // Discount op het totaal
    ManualDiscount = 6,     // Methode van korting toepassen
    /// <summary>
    /// LineDiscount is another name for 6, so it compares equal to ManualDiscount, and a switch
    /// cannot have case labels for both.
    /// </summary>
    LineDiscount = ManualDiscount, // manual discount on one sale line
}
