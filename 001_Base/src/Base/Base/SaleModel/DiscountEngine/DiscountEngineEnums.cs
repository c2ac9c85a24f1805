using System;

namespace Alvono.Base.SaleModel.DiscountEngine
{
   /// <summary>
   /// No is 0, the value an unset field holds.
   /// </summary>
   public enum MixLevels
   {
      No = 0, Half = 1, Full = 2
   }

   public static class ReservedPromotionClasses
   {
      /// <summary>
      /// These match PromotionTypes.ManualDiscount (6) and PromotionTypes.TicketDiscount (5). Being
      /// const, they are compiled into each caller.
      /// </summary>
      public const int ManualDiscount = 6;
      public const int ManualTicketDiscount = 5;
   }

   /// <summary>
   /// Any use of this enum raises a compiler warning because of Obsolete. Points (7) has no
   /// counterpart in PromotionTypes.
   /// </summary>
   [Obsolete("Promotion types are obsolete use promotion classes instead")]
   public enum SalePromotionTypes
   {
      AutoDiscount   = 1,       // Auto discount per line
      MultiSale      = 2,       // Koop X voor ...
      FreeGift       = 3,       // Gratis regel toevoegen
      DiscountVoucher = 4,      // Ingenomen elektronisch geschenk
      TicketDiscount  = 5,      // Discount op het totaal
      ManualDiscount  = 6,      // Methode van korting toepassen
      Points          = 7,      // Spaarpunten
   }

   public enum SaleAdditionalAction
   {
      /// <summary>
      /// Values are implicit: None 0, BurnPoints 1, EarnPoints 2, BlockCard 3. Inserting a member
      /// shifts every value after it.
      /// </summary>
      None,
      BurnPoints,
      EarnPoints,
      BlockCard,
   }
}
