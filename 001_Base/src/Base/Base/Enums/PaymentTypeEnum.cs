/*
 * Payment types use 1 to 7, while Vouchers and PaymentGift sit at 100 and 101.
 */
namespace Alvono.Base.Base.Enums;

public enum PaymentTypeEnum
{
   Cash = 1, 
   Eft = 2, 
   FoodTicket = 3, 
   Custom = 4, 
   LoyaltyCard = 5, 
   Invoice = 6,
   OnAccount = 7,
   Vouchers = 100,
   PaymentGift = 101
}
