/*
 * Repository of sale items with lookups by id, item number, barcode, name or number text,
 * subgroup, tag and item group. Most searches return read-only lists, and the favorites, subgroup,
 * tag and free searches take a limit. GetAllItemIds returns the ids as a HashSet, which suits
 * membership checks.
 */
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;

namespace Lantetec.Domain.Interfaces
{
    public interface IItemRepository : IRepository<Item>
    {
        Item Get(long itemId);
        bool Exists(long itemId);
        Item GetByItemNumber(string itemNumber);
        IReadOnlyList<Item> SearchByName(string name);
        IReadOnlyList<Item> SearchByNameOrNumber(string searchText);
        IReadOnlyList<Item> SearchByNameOrNumberWithIncludes(string searchText);
        Item GetFirstFromSubGroup(long subgroupId);
        /// <summary>
        /// Returns the item and its price together as one Tuple. The location, the optional price
        /// line and the fallbackPriceLine flag are passed in, so the price can be picked for that
        /// context.
        /// </summary>
        Tuple<Item, ItemPrice> GetItemByBarcode(string barcode, int locationId, int? priceLineId, bool fallbackPriceLine);
        IReadOnlyList<SaleItem> SearchByItemGroupId(int[] itemGroupIds);
        HashSet<long> GetAllItemIds();
        IReadOnlyList<Item> GetFavoritesItems(int limit);
        IReadOnlyList<Item> GetItems(long subgroupId, int limit);
        IReadOnlyList<Item> GetTagItems(long itemTagId, int limit);
        Task<List<Item>> SearchItems(bool? favorites, bool? sendToKitchenScreen, string search, SaleItemStatus? status, int limit);
        bool HasFavorites();
    }
}
