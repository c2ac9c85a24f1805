/*
 * Imports item brands. Inserts and updates use the inherited BaseImportHandler behaviour; only the
 * record type, the existence check and deletion by id are overridden. A brand exists when a stored
 * row has the same ItemBrandId.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class ItemBrandImportHandler : BaseImportHandler<ItemBrand>, IItemBrandImportHandler
    {
        public ItemBrandImportHandler(IGlobalState globalState,
                                      ILogService logService,
                                      IRepository<ItemBrand> repository,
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
            return FenritixExportRecordType.ItemBrand;
        }

        protected override bool Exist(ItemBrand item)
        {
            return _repository.Any(s => s.ItemBrandId == item.ItemBrandId);
        }

        /// <summary>
        /// Each id is looked up with Find and the result is passed to Delete. The count goes up by
        /// one for every id in the list, so it always equals the list length; for example, three
        /// ids give 3.
        /// </summary>
        protected override int BulkDelete(List<long> itemBrandIds)
        {
            var deleteCount = 0;

            foreach (var id in itemBrandIds)
            {
                _repository.Delete(_repository.Find(id));
                deleteCount++;
            }
            return deleteCount;
        }

        /// <summary>
        /// Looks up the brand by id and deletes it, always reporting one row.
        /// </summary>
        protected override int SingleDelete(long itemBrandId)
        {
            _repository.Delete(_repository.Find(itemBrandId));
            return 1;
        }
    }
}
