/*
 * Imports item-to-tag mapping records into the local repository as an upsert. Insert and update
 * requests, single or bulk, all go through one helper that looks for an existing row by
 * ItemTagMapId and then adds or updates. A record sent as an insert for a map that already exists
 * is therefore written as an update, and the reverse. Each returned count is the number of
 * repository writes that came back non-null.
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
    /// Item Tag Map Import Handler
    /// </summary>
    public class ItemTagMapImportHandler : BaseImportHandler<ItemTagMap>, IItemTagMapImportHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="globalState">Global State</param>
        /// <param name="logService">Log service</param>
        /// <param name="repository">Repository</param>
        /// <param name="failedImportRepository">Falied import repository to store records that failed import to db</param>
        public ItemTagMapImportHandler(IGlobalState globalState, ILogService logService, IRepository<ItemTagMap> repository, IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {

        }

        /// <summary>
        /// Copies only ItemTagMapId, ItemId and ItemTagId into a fresh ItemTagMap before writing,
        /// so no other data on the incoming object reaches the repository. Returns 1 when Add or
        /// Update returns an entity and 0 when it returns null.
        /// </summary>
        private int InsertOrUpdateItemTagMapInDb(ItemTagMap tagMap)
        {
            int addedTags = 0;
            // The existence test matches on ItemTagMapId alone, so two maps with the same item and
            // tag but different ids are treated as separate rows.
            if (!_repository.Any(s => s.ItemTagMapId == tagMap.ItemTagMapId))
            {
                addedTags += _repository.Add(new ItemTagMap() { ItemTagMapId = tagMap.ItemTagMapId, ItemId = tagMap.ItemId, ItemTagId = tagMap.ItemTagId }) == null ? 0 : 1;
            }
            else
            {
                addedTags += _repository.Update(new ItemTagMap() { ItemTagMapId = tagMap.ItemTagMapId, ItemId = tagMap.ItemId, ItemTagId = tagMap.ItemTagId }) == null ? 0 : 1;
            }
            return addedTags;
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ItemTagMap;
        }

        protected override bool Exist(global::Lantetec.Domain.Data.ItemTagMap item)
        {
            return _repository.Any(s => s.ItemTagMapId == item.ItemTagMapId);
        }

        protected override int BulkInsert(List<ItemTagMap> itemTagMaps)
        {
            int addedTagMaps = 0;
            // Each record runs its own existence query and write, so a list of n maps costs n Any
            // calls plus n writes. For example, three maps where two writes return an entity give
            // 2.
            foreach (ItemTagMap itemTagMap in itemTagMaps)
            {
                addedTagMaps += InsertOrUpdateItemTagMapInDb(itemTagMap);
            }
            return addedTagMaps;
        }

        protected override int SingleInsert(ItemTagMap itemTagMap)
        {
            return InsertOrUpdateItemTagMapInDb(itemTagMap);
        }

        protected override int BulkUpdate(List<ItemTagMap> itemTagMaps)
        {
            int addedTagMaps = 0;
            foreach (ItemTagMap itemTagMap in itemTagMaps)
            {
                addedTagMaps += InsertOrUpdateItemTagMapInDb(itemTagMap);
            }
            return addedTagMaps;
        }

        protected override int SingleUpdate(ItemTagMap itemTagMap)
        {
            return InsertOrUpdateItemTagMapInDb(itemTagMap);
        }
    }
}
