/*
 * Imports promotion records by supplying promotion-specific steps to the BaseImportHandler it
 * derives from: the record type, an existence test, and the insert, update and delete operations.
 * Existence is keyed on PromotionId rather than a generic Id. Inserts and updates go straight to
 * the promotion repository with no child records, while deletes are refused and only logged.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Serilog;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class PromotionImportHandler : BaseImportHandler<Promotion>, IPromotionImportHandler
    {
        public PromotionImportHandler(
            IGlobalState globalState, 
            ILogService logService, 
            IRepository<Promotion> repository,
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Promotion;
        }

        /// <summary>
        /// Matches on PromotionId, so an incoming promotion counts as existing when any stored one
        /// shares that value, whatever its other fields hold.
        /// </summary>
        protected override bool Exist(Promotion item)
        {
            return _repository.Any(s => s.PromotionId == item.PromotionId);
        }

        protected override int BulkInsert(List<Promotion> promotions)
        {
            return _repository.AddList(promotions);
        }

        protected override int SingleInsert(Promotion promotion)
        {
            // Returns 1 when the repository hands back a non-null entity and 0 otherwise, so
            // single writes report a row count like the bulk paths.
            if (_repository.Add(promotion) != null)
            {
                return 1;
            }

            return 0;
        }

        protected override int BulkUpdate(List<Promotion> promotions)
        {
            return _repository.UpdateList(promotions);
        }

        protected override int SingleUpdate(Promotion promotion)
        {
            if (_repository.Update(promotion) != null)
            {
                return 1;
            }
            
            return 0;
        }

        protected override int BulkDelete(List<long> promotionIds)
        {
            // Deletion is not supported for promotions: both delete paths log a warning and report
            // zero rows affected, leaving stored promotions untouched.
            LogService.Warning(this, "Not supported", "BulkDelete");
            return 0;
        }

        protected override int SingleDelete(long promotionId)
        {
            LogService.Warning(this, "Not supported", "SingleDelete");
            return 0;
        }
    }
}
