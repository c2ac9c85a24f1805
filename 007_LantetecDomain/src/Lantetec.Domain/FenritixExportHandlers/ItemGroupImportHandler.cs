/*
 * Imports item groups. Inserts and updates use the inherited BaseImportHandler behaviour; only the
 * record type, the existence check and deletion by id are overridden. A group exists when a stored
 * row has the same ItemGroupId.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class ItemGroupImportHandler : BaseImportHandler<ItemGroup>, IItemGroupImportHandler
    {
        public ItemGroupImportHandler(IGlobalState globalState,
                                      ILogService logService,
                                      IRepository<ItemGroup> repository,
                                      IRepository<FailedImportRecord> failedImportRepository
                                     ) : base(globalState,
                                              logService,
                                              repository,
                                              failedImportRepository
                                             )
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ItemGroup;
        }

        protected override bool Exist(ItemGroup item)
        {
            return _repository.Any(s => s.ItemGroupId == item.ItemGroupId);
        }

        /// <summary>
        /// Each id is looked up with Find and the result is passed to Delete. The count goes up by
        /// one for every id, so it always equals the list length; for example, two ids give 2.
        /// </summary>
        protected override int BulkDelete(List<long> itemGroupIds)
        {
            var deleteCount = 0;

            foreach (var groupId in itemGroupIds)
            {
                _repository.Delete(_repository.Find(groupId));
                deleteCount++;
            }

            return deleteCount;
        }

        /// <summary>
        /// Looks up the group by id and deletes it, always reporting one row.
        /// </summary>
        protected override int SingleDelete(long itemGroupId)
        {
            _repository.Delete(_repository.Find(itemGroupId));
            return 1;
        }
    }
}
