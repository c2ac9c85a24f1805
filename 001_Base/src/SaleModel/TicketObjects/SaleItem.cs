using Alvono.Base.PosTicket.Enums;

namespace Alvono.SaleModel
{
    /// <summary>
    /// Values 1-8 match ItemStatus. 0 and 9-12 exist only here, so casting them to ItemStatus gives
    /// unnamed values. None, Normal (0) and Available (3) are aliases, so ToString may return any
    /// name sharing a value.
    /// </summary>
    public enum SaleItemStatus
    {
        Unknown = 0,
        OutOfAssortment = 1,    //  Found by barcode but is not in assortment (would be nice to have localization for the info to call HO or something (we need assortment per location))
        InAssortment = 2,       //  Item exists in assortment, but we don't actually have it in stock at our location
        ForSale = 3,            //  We have it in stock in quantity - so we can sell it (if the price is different from 0 OR we enter price manually)
        Searchable = 4,         //  SearchBox item presenter. This item can be seen from SearchBox, and can give information about the item.
        None = Unknown,
        New = 5,
        Readied = 6,
        Delivered = 7,
        ChangedAfterDelivery = 8,
        Normal = Unknown,
        // the states 007's SearchItemViewModel filters and shows the items by
        Available = ForSale,
        BlockedTemporarily = 9,
        BlockedToday = 10,
        NotVisibleInSale = 11,
        BlockedByMd = 12
    }

    public enum SaleItemTypes
    {
        Undefined = 0,
        Retail = 1,             // Goods 
        /// <summary>
        /// Tourism is 5 although it is declared before Product (2). Values are explicit, so order
        /// doesn't matter.
        /// </summary>
        Tourism = 5,            // Tourism -> on sale line, we have a tourism line that defines: discount, commission for the sale line
        Product = 2,
        Payment = 3,
        UnknownItem = 4,
    }
}
