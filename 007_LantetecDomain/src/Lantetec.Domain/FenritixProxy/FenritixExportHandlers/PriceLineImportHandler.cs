/*
 * Imports price lines by passing them straight to the repository, with no per-record existence
 * check inside the insert or update paths. Deletes are not handled: both delete paths log a
 * warning and report 0 affected records. Exist matches on Id.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Sync;

    /// <summary>
    /// PriceLine Sync Handler
    /// </summary>
    public class PriceLineImportHandler : BaseImportHandler<PriceLine>, IPriceLineImportHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PriceLineImportHandler(IGlobalState globalState, ILogService logService, IRepository<PriceLine> repository, IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.PriceLine;
        }

        protected override int BulkInsert(List<PriceLine> priceLines)
        {
            // Returns the count AddList reports for the whole list, so one call covers every line.
            return _repository.AddList(priceLines);
        }

        protected override int SingleInsert(PriceLine priceLine)
        {
            // Counts 1 when Add returns an entity and 0 when it returns null; UpdateList and
            // Update below are counted the same way.
            return _repository.Add(priceLine) == null ? 0 : 1;
        }

        protected override int BulkUpdate(List<PriceLine> priceLines)
        {
            return _repository.UpdateList(priceLines);
        }

        protected override int SingleUpdate(PriceLine priceLine)
        {
            return _repository.Update(priceLine) == null ? 0 : 1;
        }

        protected override int BulkDelete(List<long> ids)
        {
            // Logs and returns 0 so callers see no rows removed; the ids are not used.
            LogService.Warning(this, "Not supported", "BulkDelete");
            return 0;
        }

        protected override bool Exist(global::Lantetec.Domain.Data.PriceLine priceLine)
        {
            return _repository.Any(s => s.Id == priceLine.Id);
        }

        protected override int SingleDelete(long id)
        {
            LogService.Warning(this, "Not supported", "SingleDelete");
            return 0;
        }
    }
}
