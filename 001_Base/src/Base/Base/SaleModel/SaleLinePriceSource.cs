/*
 * Where a sale line price came from, with Calculated at 0 as the default.
 */
namespace Alvono.Base.SaleModel
{
   public enum SaleLinePriceSource
   {
      Calculated = 0, Asked = 1, Selected = 2, Barcode = 3
   }
}
