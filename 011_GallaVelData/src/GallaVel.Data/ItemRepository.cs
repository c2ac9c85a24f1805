/*
 * Stores Item rows in SQLite and looks them up together with their prices, variants, components,
 * VAT data, tags and ticket info. Single-item lookups by number, subgroup or barcode first find a
 * matching row, then call Get to reload it by id with its related data attached. List searches
 * either run raw SQL against Item or use the overridden Query, and some of them attach selected
 * child lists afterwards. AddRelatedData and RemoveRelatedData call the base versions first, then
 * insert or delete the child rows table by table through the shared _connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.SaleModel;
using Newtonsoft.Json;
using GallaVel.Data.Sqlite;
using GallaVel.Extensions;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace GallaVel.Data
{
    /// <summary>
    /// Every member reads through the inherited _connection; only GetItemsIncluded takes _dbLock.
    /// </summary>
    public class ItemRepository : SqliteRepository<Item>, IItemRepository
    {
        public ItemRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public bool HasFavorites()
        {
            // Counts every favorite row instead of stopping at the first, so the result is true
            // whenever at least one row has IsFavorite set.
            return _connection.Table<Item>().Count(x => x.IsFavorite) > 0;
        }

        public Item GetByItemNumber(string itemNumber)
        {
            // If several rows share the number, the first row the table returns wins; the row is
            // reloaded through Get so the caller gets the related data too.
            var item = _connection.Table<Item>().FirstOrDefault(i => i.Number == itemNumber);
            if (item is not null)
            {
                return Get(item.ItemId);
            }

            return null;
        }

        public Item GetFirstFromSubGroup(long subgroupId)
        {
            // No ordering is applied, so "first" is whichever matching row SQLite returns first.
            var item = _connection.Table<Item>().FirstOrDefault(i => i.ItemSubGroupId == subgroupId);
            if (item is not null)
            {
                return Get(item.ItemId);
            }

            return null;
        }

        public Tuple<Item, ItemPrice> GetItemByBarcode(string barcode, int locationId, int? priceLineId, bool fallbackPriceLine)
        {
            // The barcode filter runs in the database; ToList then moves the date check into
            // memory. A missing StartDate or EndDate leaves that side open, and both bounds
            // include today. After the location and price-line filters, the descending StartDate
            // sort places null start dates last, so a price that starts last week beats an undated
            // price for the same barcode.
            var foundPrice = PriceHelper.FilterByPriceLine(
                    _connection.Table<ItemPrice>()
                .Where(p => p.Barcode == barcode)
                .ToList()
                .Where(p => (!p.StartDate.HasValue || p.StartDate <= DateTime.Today)
                        && (!p.EndDate.HasValue || p.EndDate >= DateTime.Today))
                .WhereIfAny(p => p.LocationId, locationId)
                .ToList(), priceLineId, fallbackPriceLine)
                .OrderByDescending(p => p.StartDate)
                .FirstOrDefault();

            if (foundPrice is null)
            {
                // The method always returns a tuple; "not found" is a tuple holding two nulls
                // rather than a null tuple.
                return Tuple.Create<Item, ItemPrice>(null, null);
            }

            var item = Get(foundPrice.ItemId);

            if (item is null)
            {
                // A price whose ItemId has no Item row is reported as not found instead of
                // returning an orphan price.
                return Tuple.Create<Item, ItemPrice>(null, null);
            }

            return Tuple.Create(item, foundPrice);
        }

        public IReadOnlyList<Item> SearchByName(string name)
        {
            // Unlike the other name searches, this one has no status filter, so items of every
            // status can match.
            return Query(i => i.Name.Contains(name)).ToList();
        }

        public IReadOnlyList<Item> SearchByNameOrNumber(string searchText)
        {
            // The percent signs make this a substring match. The same pattern is bound to both
            // placeholders, and the cast makes number compare as text under like.
            var pattern = $"%{searchText}%";
            return _connection.Query<Item>("select * from Item where status >= 4 and (cast(number as varchar) like ? or name like ?)", pattern, pattern);
        }

        public IReadOnlyList<Item> SearchByNameOrNumberWithIncludes(string searchText)
        {
            // Name and Number are lower-cased before matching, but searchText is compared as
            // given.
            var items = Query(x => ((int)x.Status) >= 4 && (x.Name.ToLower().Contains(searchText) || x.Number.ToLower().Contains(searchText))).ToList();

            foreach (var item in items)
            {
                // Each item triggers three more queries. A child list is assigned only when rows
                // exist, so an item without variants, prices or ticket info keeps the value it had
                // after loading.
                var variants = _connection.Table<ItemVariant>().Where(x => x.ItemId == item.ItemId).ToList();
                if (variants.Any())
                {
                    item.ItemVariants = variants;
                }

                var prices = _connection.Table<ItemPrice>().Where(x => x.ItemId == item.ItemId).ToList();
                if (prices.Any())
                {
                    item.ItemPrices = prices;
                }

                var ti = _connection.Table<ItemTicketInfo>().Where(x => x.ItemId == item.ItemId).FirstOrDefault();
                if (ti is not null)
                {
                    item.ItemTicketInfo = ti;
                }
            }

            return items;
        }

        public IReadOnlyList<Item> GetItems(long subgroupId, int limit)
        {
            // The limit is interpolated into the SQL while subgroupId is bound as a parameter;
            // results are ordered by menu order and then by number.
            var query = $"select * from Item where status >= 4 and itemSubGroupId = ? order by menuorder, number limit {limit}";

            return _connection.Query<Item>(query, subgroupId);
        }

        public Task<List<Item>> SearchItems(bool? favorites, bool? sendToKitchenScreen,
            string search, SaleItemStatus? status, int limit)
        {
            // The synchronous sqlite queries run on a thread-pool thread so the caller can await
            // them.
            return Task.Run(() =>
            {
                // The constant 1=1 lets every optional filter below be appended with a leading "
                // and". Only these six columns are selected, so the remaining Item properties keep
                // their defaults.
                var query = "select ItemId, Number, Name, Status, MenuOrder, ItemSubGroupId from Item where 1=1";
                var args = new List<object>();
                if (favorites.HasValue)
                {
                    // Only HasValue is checked, so a false value adds the favorite filter as well.
                    query += " and isfavorite = true";
                }

                if (sendToKitchenScreen.HasValue)
                {
                    // Convert.ToInt16(true) yields 1; as with favorites, any non-null value
                    // restricts the results to kitchen-screen items.
                    query += $" and sendToKitchenScreen = {Convert.ToInt16(true)}";
                }

                if (status.HasValue)
                {
                    query += $" and status = {(int)status.Value}";
                }

                if (search != null)
                {
                    // The search text is bound twice, once for each like placeholder, wrapped in
                    // percent signs for substring matching.
                    query += " and (Name like ? or Number like ?)";
                    args.Add("%" + search + "%");
                    args.Add("%" + search + "%");
                }

                query = $"{query} order by menuorder, number limit {limit}";

                var items = _connection.Query<Item>(query, args.ToArray());
                // Price
                var itemPrices = _connection.Query<ItemPrice>("select * from ItemPrice where ItemId in (" + string.Join(",", items.Select(x => x.ItemId)) + ")");
                foreach (var item in items)
                {
                    // Every returned item gets a list, which is empty when it has no prices.
                    item.ItemPrices = itemPrices.Where(x => x.ItemId == item.ItemId).ToList();
                }

                return items;
            });
        }

        public IReadOnlyList<Item> GetTagItems(long itemTagId, int limit)
        {
            // The whole ItemTagMap table is loaded and filtered in memory; the resulting ids are
            // interpolated into the IN clause below.
            var itemIds = _connection.Table<ItemTagMap>().ToList().Where(c => c.ItemTagId == itemTagId).Select(x => x.ItemId);

            var items = _connection.Query<Item>($"select * from Item where status >= 4 and ItemId IN ({string.Join(",", itemIds)}) order by menuorder, number limit {limit}");

            foreach (var item in items)
            {
                // Each item receives all of its tag maps, not only the map for itemTagId.
                item.ItemTagMaps = _connection.Table<ItemTagMap>().Where(x => x.ItemId == item.ItemId).ToList();
            }

            return items.ToList();
        }

        public IReadOnlyList<Item> GetFavoritesItems(int limit)
        {
            var query = $"select * from Item where status >= 4 and isfavorite = true order by menuorder, number limit {limit}";

            return _connection.Query<Item>(query);
        }

        /// <summary>
        /// A null predicate loads the entire Item table; otherwise the predicate is passed to
        /// Table&lt;Item&gt;().Where.
        /// </summary>
        protected override IEnumerable<Item> Query(Expression<Func<Item, bool>> predicate = null)
        {
            var sw = Stopwatch.StartNew();
            var items = predicate == null ? _connection.Table<Item>().ToList() : _connection.Table<Item>().Where(predicate).ToList();
            sw.Stop();

            return items;
        }

        /// <summary>
        /// Loads every related table in full once, then joins in memory, unlike Get, which runs
        /// per-item queries. A component item is resolved only from the items this predicate
        /// returned, so a component outside that set stays null.
        /// </summary>
        private IReadOnlyList<Item> GetItemsIncluded(Expression<Func<Item, bool>> predicate)
        {
            lock (_dbLock)
            {
                var sw = Stopwatch.StartNew();
                var items = predicate == null ? _connection.Table<Item>().ToList() : _connection.Table<Item>().Where(predicate).ToList();
                sw.Stop();

                sw = Stopwatch.StartNew();

                var itemPrices = _connection.Table<ItemPrice>().ToList();
                var ticketCategories = _connection.Table<TicketCategory>().ToList();
                var itemComponents = _connection.Table<ItemComponent>().ToList();
                var itemVariants = _connection.Table<ItemVariant>().ToList();
                var vatGroups = _connection.Table<VatGroup>().ToList();
                var vatRates = _connection.Table<VatRate>().ToList();
                var itemTagMaps = _connection.Table<ItemTagMap>().ToList();
                var itemTags = _connection.Table<ItemTag>().ToList();
                var itemTicketInfos = _connection.Table<ItemTicketInfo>().ToList();
                sw.Stop();

                sw = Stopwatch.StartNew();

                foreach (var item in items)
                {
                    item.ItemPrices = itemPrices.Where(c => c.ItemId == item.ItemId).ToList();

                    foreach (var itemPrice in item.ItemPrices)
                    {
                        // The category is null when no TicketCategory row matches.
                        itemPrice.TicketCategory = ticketCategories.FirstOrDefault(c => c.TicketCategoryId == itemPrice.TicketCategoryId);
                    }

                    item.MasterItemComponents = itemComponents.Where(c => c.MasterItemId == item.ItemId).ToList();

                    foreach (var component in item.MasterItemComponents)
                    {
                        component.ComponentItem = items.FirstOrDefault(i => i.ItemId == component.ComponentItemId);

                        if (component.ComponentItemVariantId.HasValue)
                        {
                            component.ComponentItemVariant = itemVariants.FirstOrDefault(v => v.ItemVariantId == component.ComponentItemVariantId);
                        }
                    }

                    item.ItemVariants = itemVariants.Where(c => c.ItemId == item.ItemId).ToList();
                    item.VatGroup = vatGroups.FirstOrDefault(c => c.VatGroupId == item.VatGroupId);
                    // Each item's VatGroupId must match a VatGroup row, because VatRates is set on
                    // the result without a null check.
                    item.VatGroup.VatRates = vatRates.Where(c => c.VatGroupId == item.VatGroupId).ToList();

                    item.ItemTagMaps = itemTagMaps.Where(c => c.ItemId == item.ItemId).ToList();

                    foreach (var itemTagMap in item.ItemTagMaps)
                    {
                        itemTagMap.ItemTag = itemTags.FirstOrDefault(c => c.ItemTagId == itemTagMap.ItemTagId);
                    }

                    item.ItemTicketInfo = itemTicketInfos.FirstOrDefault(ti => ti.ItemId == item.ItemId);
                }

                sw.Stop();

                return items;
            }
        }

        protected override void AddRelatedData(IReadOnlyList<Item> items)
        {
            // The base work runs before any child rows are inserted.
            base.AddRelatedData(items);

            // Insert related data for items
            var itemPrices = items.Where(x => x.ItemPrices != null).SelectMany(x => x.ItemPrices).ToList();
            var insertedPrices = _connection.InsertAll(itemPrices);

            var itemVariants = items.Where(x => x.ItemVariants != null).SelectMany(x => x.ItemVariants).ToList();
            var insertedVariants = _connection.InsertAll(itemVariants);

            var itemTagMaps = items.Where(x => x.ItemTagMaps != null).SelectMany(x => x.ItemTagMaps).ToList();
            var insertedTagMaps = _connection.InsertAll(itemTagMaps);

            var itemAddons = items.Where(x => x.ItemAddons != null).SelectMany(x => x.ItemAddons).ToList();
            var insertedAddons = _connection.InsertAll(itemAddons);

            var itemComponents = items.Where(x => x.MasterItemComponents != null).SelectMany(x => x.MasterItemComponents).ToList();
            var insertedComponents = _connection.InsertAll(itemComponents);

            var itemFormFields = items.Where(x => x.ItemFormFields != null).SelectMany(x => x.ItemFormFields).ToList();
            var insertedFormFields = _connection.InsertAll(itemFormFields);

            var itemImages = items.Where(x => x.ItemImages != null).SelectMany(x => x.ItemImages).ToList();
            var insertedImages = _connection.InsertAll(itemImages);

            var itemFormSchemaItems = items.Where(x => x.FormSchemaItems != null).SelectMany(x => x.FormSchemaItems).ToList();
            var insertedFSchemaItems = _connection.InsertAll(itemFormSchemaItems);

            // Ticket info is a single object per item, so Select is used here instead of
            // SelectMany.
            var itemTicketInfos = items.Where(x => x.ItemTicketInfo != null).Select(x => x.ItemTicketInfo).ToList();
            var insertedItemTicketInfos = _connection.InsertAll(itemTicketInfos);
        }

        protected override void RemoveRelatedData(IReadOnlyList<Item> items)
        {
            // The base work runs before any child rows are deleted.
            base.RemoveRelatedData(items);

            var itemIds = items.Select(x => x.ItemId).ToList();
            // Most child tables are cleared by ItemId; addons and components are cleared by
            // MasterItemId.
            _connection.RemoveRange("ItemTagMap", "ItemId", itemIds);
            _connection.RemoveRange("ItemAddon", "MasterItemId", itemIds);
            _connection.RemoveRange("ItemPrice", "ItemId", itemIds);
            _connection.RemoveRange("ItemVariant", "ItemId", itemIds);
            _connection.RemoveRange("ItemComponent", "MasterItemId", itemIds);
            _connection.RemoveRange("ItemImage", "ItemId", itemIds);
            _connection.RemoveRange("ItemFormSchemaItem", "ItemId", itemIds);
            // Form fields are deleted by their own Id, taken from the in-memory ItemFormFields, so
            // only fields attached to the passed items are removed.
            _connection.RemoveRange("ItemFormField", "Id", items.Where(x => x.ItemFormFields != null).SelectMany(x => x.ItemFormFields).Select(x => x.Id).ToList());
            _connection.RemoveRange("ItemTicketInfo", "ItemId", itemIds);
        }

        public IReadOnlyList<SaleItem> SearchByItemGroupId(int[] itemSubGroupIds)
        {
            return Query(i => itemSubGroupIds.Contains((int)i.ItemSubGroupId)).Select(i => i.ToDomain()).ToList();
        }

        /// <summary>
        /// Each related set is fetched with its own query; a missing item returns null before any
        /// of those queries run.
        /// </summary>
        public Item Get(long itemId)
        {
            var sw = Stopwatch.StartNew();

            var item = _connection.Table<Item>().FirstOrDefault(i => i.ItemId == itemId);
            if (item is null)
            {
                return null;
            }

            item.ItemPrices = _connection.Table<ItemPrice>().Where(x => x.ItemId == itemId).ToList();

            item.MasterItemComponents = _connection.Table<ItemComponent>().Where(c => c.MasterItemId == item.ItemId).ToList();

            item.ItemVariants = _connection.Table<ItemVariant>().Where(x => x.ItemId == itemId).ToList();
            item.VatGroup = _connection.Table<VatGroup>().FirstOrDefault(c => c.VatGroupId == item.VatGroupId);
            // As in GetItemsIncluded, the item's VatGroupId must match a VatGroup row, or setting
            // VatRates throws.
            item.VatGroup.VatRates = _connection.Table<VatRate>().Where(c => c.VatGroupId == item.VatGroupId).ToList();

            item.ItemSubGroup = _connection.Table<ItemSubGroup>().FirstOrDefault(sg => sg.ItemSubGroupId == item.ItemSubGroupId);
            // AgeGroup is looked up only when AgeGroupId is set, and ItemGroup only when the
            // subgroup was found.
            if (item.AgeGroupId.HasValue)
            {
                item.AgeGroup = _connection.Table<AgeGroup>().FirstOrDefault(x => x.Id == item.AgeGroupId.Value);
            }

            if (item.ItemSubGroup is not null)
            {
                item.ItemSubGroup.ItemGroup = _connection.Table<ItemGroup>().FirstOrDefault(g => g.ItemGroupId == item.ItemSubGroup.ItemGroupId);
            }

            // The full ItemTag table is loaded so that each tag map can resolve its tag in memory.
            var itemTags = _connection.Table<ItemTag>().ToList();
            item.ItemTicketInfo = _connection.Table<ItemTicketInfo>().FirstOrDefault(x => x.ItemId == itemId);
            item.ItemTagMaps = _connection.Table<ItemTagMap>().Where(c => c.ItemId == item.ItemId).ToList();

            foreach (var itemTagMap in item.ItemTagMaps)
            {
                itemTagMap.ItemTag = itemTags.FirstOrDefault(c => c.ItemTagId == itemTagMap.ItemTagId);
            }

            sw.Stop();
            return item;
        }

        public bool Exists(long itemId)
        {
            return _connection.Table<Item>().Any(i => i.ItemId == itemId);
        }

        public HashSet<long> GetAllItemIds()
        {
            var sw = Stopwatch.StartNew();
            // Only the ItemId column is selected and mapped onto Item objects, whose other
            // properties stay at their defaults.
            var itemIds = _connection.CreateCommand("SELECT ItemId FROM Item").ExecuteQuery<Item>();
            sw.Stop();

            sw = Stopwatch.StartNew();
            // The HashSet keeps each id once, even when rows repeat an id.
            var hash = new HashSet<long>(itemIds.Select(i => i.ItemId));
            sw.Stop();

            return hash;
        }
    }
}
