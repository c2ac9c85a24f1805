namespace Alvono.Base.SaleModel
{
   /// <summary>
   /// *** This enum MUST have the same values as ItemStatus !!!!! ***
   /// </summary>
   public enum SaleItemStatus 
   {
      /// <summary>
      /// Unknown (0) is the value an unset field holds; ItemStatus has no such member.
      /// </summary>
      Unknown = 0, OutOfAssortment = 1, InAssortment = 2, ForSale = 3, Searchable = 4
   }
}
