/*
 * Reserved long constants: STOCKLISTTYPE is 1000, and five stock list type numbers run from 1 to
 * 5.
 */
namespace Alvono.Base.Base.Enums;

public static class ReservedEntityNumbers
{
   public const long STOCKLISTTYPE            = 1000;
   public const long INVENTORY_STOCKLISTTYPE  = 1;
   public const long DELIVERY_STOCKLISTTYPE   = 2;
   public const long SALE_STOCKLISTTYPE       = 3;
   public const long WASTE_STOCKLISTTYPE      = 4;
   public const long PURCHASEORDER_STOCKLISTTYPE = 5;
}
