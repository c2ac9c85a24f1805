/*
 * Shapes a reseller's assortment as the ticketing web service returns it: a list of item details,
 * each pairing one item with its prices per ticket category.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Ticketing
{
    public class ResellerAssortment
    {
        public List<ResellerAssortmentItemDetail> ItemDetails { get; set; }

        public override string ToString() => $"ResellerAssortment - item count {ItemDetails.Count}";
    }

    public class ResellerAssortmentItemDetail
    {
        public ResellerItem Item { get; set; }

        public List<ItemPricesWithTicketCategory> ItemPricesWithTicketCategories { get; set; } = new List<ItemPricesWithTicketCategory>();
    }
}
