/*
 * Imports item tags as an upsert keyed by ItemTagId. Single and bulk insert and update all call
 * one helper. That helper adds a missing tag, updates an existing one only when its Name differs,
 * and otherwise writes nothing, so the counts reflect actual writes rather than records processed.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Repositories;
    using Lantetec.Domain.Sync;

    /// <summary>
    /// Item Tag Import Handler
    /// </summary>
    public class ItemTagImportHandler : BaseImportHandler<ItemTag>, IItemTagImportHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="globalState">Global State</param>
        /// <param name="logService">Log service</param>
        /// <param name="repository">Repository</param>
        /// <param name="failedImportRepository">Falied import repository to store records that failed import to db</param>
        public ItemTagImportHandler(IGlobalState globalState, ILogService logService, IRepository<ItemTag> repository, IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {

        }

        /// <summary>
        /// Trace: with no tag 5 stored, incoming 5 "Red" is added and returns 1 if Add returns an
        /// entity. With 5 "Red" stored, incoming 5 "Red" returns 0 with no write, and incoming 5
        /// "Blue" updates and returns 1. Only ItemTagId and Name are copied into the entity
        /// written.
        /// </summary>
        private int InsertOrUpdateItemTagInDb(ItemTag tag)
        {
            int addedTags = 0;
            var existing = _repository.Find(tag.ItemTagId);
            if (existing == null)
            {
                addedTags += _repository.Add(new ItemTag() { ItemTagId = tag.ItemTagId, Name = tag.Name }) == null ? 0 : 1;
            }
            else if (existing.Name != tag.Name)
            {
                addedTags += _repository.Update(new ItemTag() { ItemTagId = tag.ItemTagId, Name = tag.Name }) == null ? 0 : 1;
            }
            return addedTags;
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ItemTag;
        }

        protected override bool Exist(global::Lantetec.Domain.Data.ItemTag item)
        {
            return _repository.Any(s => s.ItemTagId == item.ItemTagId);
        }

        protected override int BulkInsert(List<ItemTag> itemTags)
        {
            int addedTags = 0;
            // A list in which every tag is already stored with the same name returns 0.
            foreach (ItemTag itemTag in itemTags)
            {
                addedTags += InsertOrUpdateItemTagInDb(itemTag);
            }
            return addedTags;
        }

        protected override int SingleInsert(ItemTag itemTag)
        {
            return InsertOrUpdateItemTagInDb(itemTag);
        }

        protected override int BulkUpdate(List<ItemTag> itemTags)
        {
            int addedTags = 0;
            foreach (ItemTag itemTag in itemTags)
            {
                addedTags += InsertOrUpdateItemTagInDb(itemTag);
            }
            return addedTags;
        }

        protected override int SingleUpdate(ItemTag itemTag)
        {
            return InsertOrUpdateItemTagInDb(itemTag);
        }
    }
}
