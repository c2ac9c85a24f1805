namespace Alvono.Base.Base.Enums;

/// <summary>
/// *** IF YOU CHANGE THIS ENUM, YOU ALSO NEED TO CHANGE SaleItemStatus !!!!! ***
/// </summary>
public enum ItemStatus
{
   /// <summary>
   /// Values 1 to 4 match SaleItemStatus one for one, so a cast either way keeps the name. Only
   /// SaleItemStatus has a 0 member (Unknown).
   /// </summary>
   OutOfAssortment = 1, InAssortment = 2, ForSale = 3, Searchable = 4
}
