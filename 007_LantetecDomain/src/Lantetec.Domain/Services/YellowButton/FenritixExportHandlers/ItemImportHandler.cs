/*
 * Imports items and keeps an in-memory set of known item ids, so existence checks need no database
 * query per record. The set is loaded once in the constructor and then updated by the insert and
 * delete paths here, keeping it in step with the rows this handler writes. Rows changed through
 * other code are not reflected in it. After an item is read, PostProcessFenritixItem sets its
 * Status from the assortment entry for the configured sale channel found in the record's raw JSON.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Partial = Lantetec.Domain.Data.Partial;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Repositories;
    using Lantetec.Domain.Sync;

    /// <summary>
    /// Handle Item Import
    /// </summary>
    public class ItemImportHandler : BaseImportHandler<Partial.Item>, IItemImportHandler
    {
        /// <summary>
        /// Same repository object as the base _repository, held through its item-specific interface
        /// for AddList, UpdateList and GetAllItemIds.
        /// </summary>
        private readonly IItemRepository _itemRepository;
        private readonly IVatGroupRepository _vatGroupRepository;
        private readonly IItemSubGroupRepository _itemSubGroupRepository;
        private readonly IItemGroupRepository _itemGroupRepository;

        /// <summary>
        /// Cache of ItemIds read by Exist; it is filled from GetAllItemIds at construction and
        /// maintained by the insert and delete overrides.
        /// </summary>
        private readonly HashSet<long> _itemIds;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="globalState">Global State</param>
        /// <param name="logService">Log service</param>
        /// <param name="repository">Item Repository</param>
        /// <param name="vatGroupRepository">vat Group Repo</param>
        /// <param name="failedImportRepository">Falied import repository to store records that failed import to db</param>
        /// <param name="itemSubGroupRepository">Item sub group repository</param>
        /// <param name="itemGroupRepository">Item group repository</param>
        public ItemImportHandler(IGlobalState globalState, ILogService logService, IItemRepository repository, IVatGroupRepository vatGroupRepository, IRepository<FailedImportRecord> failedImportRepository, IItemSubGroupRepository itemSubGroupRepository, IItemGroupRepository itemGroupRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
            _itemRepository = repository;
            _vatGroupRepository = vatGroupRepository;
            _itemSubGroupRepository = itemSubGroupRepository;
            _itemGroupRepository = itemGroupRepository;
            // Loaded once per handler instance, so reading all ids costs one call at construction
            // rather than one query per record.
            _itemIds = _itemRepository.GetAllItemIds();
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Item;
        }

        protected override bool Exist(global::Lantetec.Domain.Data.Partial.Item item)
        {
            // Answers from the cache only, so an item added to the database by other code after
            // construction reads as absent here.
            return _itemIds.Contains(item.ItemId);
        }

        protected override int BulkInsert(List<Partial.Item> items)
        {
            // Every incoming id is added to the cache after AddList, whatever count AddList
            // returns.
            var result = _itemRepository.AddList(items);
            foreach (var item in items)
            {
                if (!_itemIds.Contains(item.ItemId))
                {
                    _itemIds.Add(item.ItemId);
                }
            }

            return result;
        }

        protected override int SingleInsert(Partial.Item item)
        {
            // Returns 1 without looking at what Add returned.
            _itemRepository.Add(item);
            if (!_itemIds.Contains(item.ItemId))
            {
                _itemIds.Add(item.ItemId);
            }

            return 1;
        }

        protected override int BulkUpdate(List<Partial.Item> items)
        {
            // Updates do not change ItemIds, so the cache is left as it is.
            return _itemRepository.UpdateList(items);
        }

        protected override int SingleUpdate(Partial.Item item)
        {
            _itemRepository.Update(item);
            return 1;
        }

        protected override int BulkDelete(List<long> itemIds)
        {
            // Rows are fetched by ItemId, the same key the cache uses, and deleted in one
            // DeleteList call.
            var itemsToDelete = _repository.GetAll(s => itemIds.Contains(s.ItemId));
            var result = _repository.DeleteList(itemsToDelete);
            // Removes every requested id from the cache, including ids that had no row to delete.
            _itemIds.ExceptWith(itemIds);
            return result;
        }

        protected override int SingleDelete(long itemId)
        {
            // The cache entry is removed only when a row was found and deleted; 1 is returned
            // either way.
            var itemToDelete = _repository.Find(itemId);
            if (itemToDelete != null)
            {
                _repository.Delete(itemToDelete);
                _itemIds.Remove(itemId);
            }

            return 1;
        }

        /// <summary>
        /// Runs only when a sale channel is configured. It reads the assortment list from the
        /// record's raw JSON and picks the first entry whose SaleChannelId equals the configured
        /// channel. With channel 3 and entries for channel 2 (InAssortment) and channel 3
        /// (Searchable), Status becomes Searchable; with only the channel 2 entry it becomes the
        /// enum default. A missing or empty list leaves Status unchanged, as does an entry whose
        /// status is none of the three values checked.
        /// </summary>
        protected override void PostProcessFenritixItem(Partial.Item t, IImportResultItem re)
        {
            if (GlobalState.SaleChannelId.HasValue)
            {
                var itemAssortment = JsonConvert.DeserializeObject<ItemAssortmentFix>(re.BosRecordData);
                if (itemAssortment?.ItemAssortments != null && itemAssortment.ItemAssortments.Any())
                {
                    var itemAssortmentForSaleChannel = itemAssortment.ItemAssortments.FirstOrDefault(ia => ia.SaleChannelId == GlobalState.SaleChannelId);
                    // This warning is reached only when the JSON holds at least one assortment; a
                    // null item with no assortments returns silently.
                    if (t == null)
                    {
                        LogService.Warning(this, "Invalid Item record for assortment check", "PostProcessFenritixItem");
                        return;
                    }
                    if (itemAssortmentForSaleChannel == null)
                    {
                        // No entry for this channel gives the item the default status, the same
                        // result as an explicit None status below.
                        t.Status = default(VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus);
                        return;
                    }

                    if (itemAssortmentForSaleChannel.Status == ItemAssortmentStatus.None)
                    {
                        t.Status = default(VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus);
                        return;
                    }

                    if (itemAssortmentForSaleChannel.Status == ItemAssortmentStatus.InAssortment)
                    {
                        t.Status = VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus.InAssortment;
                        return;
                    }

                    if (itemAssortmentForSaleChannel.Status == ItemAssortmentStatus.Searchable)
                    {
                        t.Status = VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus.Searchable;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shape used only to pull the ItemAssortments array out of the exported record's JSON.
    /// </summary>
    internal class ItemAssortmentFix
    {
        /// <summary>Gets or sets the item assortments.</summary>
        public virtual List<ItemAssortment> ItemAssortments { get; set; }
    }

    /// <summary>
    /// One assortment entry from the export JSON; PostProcessFenritixItem reads only SaleChannelId
    /// and Status.
    /// </summary>
    internal class ItemAssortment
    {
        /// <summary>Gets or sets the item assortment identifier.</summary>
        /// <value>The item assortment identifier.</value>
        public int Id { get; set; }

        /// <summary>Gets or sets the item identifier.</summary>
        /// <value>The item identifier.</value>
        public long ItemId { get; set; }

        /// <summary>Gets or sets the sale channel identifier.</summary>
        /// <value>The sale channel identifier.</value>
        public int? SaleChannelId { get; set; }

        /// <summary>Gets or sets the company identifier.</summary>
        /// <value>The company identifier.</value>
        public int CompanyId { get; set; }

        /// <summary>Gets or sets the item assortment status.</summary>
        /// <value>The status.</value>
        public ItemAssortmentStatus Status { get; set; }

        /// <summary>Gets or sets the disabled by.</summary>
        /// <value>The disabled by.</value>
        public int? DisabledBy { get; set; }

        /// <summary>Gets or sets the disabled date.</summary>
        /// <value>The disabled date.</value>
        public System.DateTime? DisabledDate { get; set; }


    }
}
