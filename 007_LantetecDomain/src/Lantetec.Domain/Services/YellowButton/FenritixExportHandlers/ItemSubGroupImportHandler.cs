/*
 * Handles deletes of item subgroups and matches existing rows by ItemSubGroupId; insert and update
 * come from the base handler. Both delete paths look each id up with Find and pass the result to
 * Delete.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Partial = Lantetec.Domain.Data.Partial;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Sync;

    /// <summary>
    /// Item Sub Group Import Handler
    /// </summary>
    public class ItemSubGroupImportHandler : BaseImportHandler<Partial.ItemSubGroup>, IItemSubGroupImportHandler
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="globalState">Global State</param>
        /// <param name="logService">Log service</param>
        /// <param name="repository">Repository</param>
        /// <param name="failedImportRepository">Falied import repository to store records that failed import to db</param>
        public ItemSubGroupImportHandler(IGlobalState globalState, ILogService logService, IRepository<Partial.ItemSubGroup> repository, IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {

        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.ItemSubGroup;
        }

        protected override bool Exist(global::Lantetec.Domain.Data.Partial.ItemSubGroup item)
        {
            return _repository.Any(s => s.ItemSubGroupId == item.ItemSubGroupId);
        }



        protected override int BulkDelete(List<long> itemSubGroupIds)
        {
            int count = 0;
            // The count rises once per id in the list, whatever Find returned, so three ids give 3
            // even if one of them had no row.
            foreach (long itemSubGroupId in itemSubGroupIds)
            {
                _repository.Delete(_repository.Find(itemSubGroupId));
                count++;
            }
            return count;
        }

        protected override int SingleDelete(long itemSubGroupId)
        {
            // Returns 1 for every call, whether or not a row was found.
            _repository.Delete(_repository.Find(itemSubGroupId));
            return 1;
        }
    }
}
