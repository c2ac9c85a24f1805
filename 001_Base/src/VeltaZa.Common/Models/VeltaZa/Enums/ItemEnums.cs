namespace VeltaZa.Common.Models.VeltaZa.Enums
{
    /// <summary>
    /// The numbers start at 1, so default(ItemType) is 0 and names no kind.
    /// </summary>
    public enum ItemType
    {
        Retail = 1,  // Goods 
        Tourism = 2, // Tourism trough a agency
        Service = 3,
        Food = 4,
        // the kinds of items that the POS database keeps (Lantetec.Domain.Data.Partial.Item, OrderLine)
        Body = 5,
        Variant = 6,
        Component = 7,
        Button = 8,
        SalesItem = 9,
        TGI = 10,
        /// <summary>
        /// Ticket shares 2 with Tourism. SaleItemTypes.Tourism is 5, so don't cast between the two
        /// enums.
        /// </summary>
        Ticket = Tourism // 007's ticketing name for the kind that SaleLineCreateService gives ticket details
    }

    /// <summary>
    /// Same numbers as PosTicketUnitType. Quantity is an alias of PCS (0), which is also the
    /// default.
    /// </summary>
    public enum UnitType
    {
        PCS = 0,
        KG = 1,
        Gram = 2,
        Liter = 3,
        Day = 4,
        Hour = 5,
        Minute = 6,
        Mililiter = 7,
        Centiliter = 8,
        Deciliter = 9,
        Quantity = PCS  // counted per piece
    }


    /// <summary>
    /// There is no 0 member here, unlike SaleItemStatus, which has Unknown = 0.
    /// </summary>
    public enum ItemStatus
    {
        OutOfAssortment = 1,    //  Found by barcode but is not in assortment (would be nice to have localization for the info to call HO or something (we need assortment per location))
        InAssortment = 2,       //  Item exists in assortment, but we don't actually have it in stock at our location
        ForSale = 3,            //  We have it in stock in quantity - so we can sell it (if the price is different from 0 OR we enter price manually)
        Searchable = 4,         //  SearchBox item presenter. This item can be seen from SearchBox, and can give information about the item.
        // kitchen states of an item (Lantetec.Domain.Data.Partial.Item maps them onto SaleItemStatus)
        New = 5,
        Readied = 6,
        Delivered = 7,
        ChangedAfterDelivery = 8,
        Active = ForSale // what 007's ticketing calls an item on sale
    }
}
