/*
 * Plugs payment types into the shared import handler base: it reports the PaymentType record type
 * and maps inserts, updates and existence checks onto the payment type repository. Deletes are not
 * supported, so both delete hooks log a warning and report zero affected rows.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.FenritixExportHandlers;

namespace Lantetec.Domain.Interfaces.FenritixExportHandlers
{
    public class PaymentTypeImportHandler : BaseImportHandler<DbPaymentType>, IPaymentTypeImportHandler
    {
        public PaymentTypeImportHandler(
            IGlobalState globalState, 
            ILogService logService, 
            IRepository<DbPaymentType> repository,
            IRepository<FailedImportRecord> failedImportRepository) 
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.PaymentType;
        }

        protected override int BulkInsert(List<DbPaymentType> items)
        {
            return _repository.AddList(items);
        }

        /// <summary>
        /// Counts as one row when the repository returns an added entity and as zero otherwise;
        /// SingleUpdate uses the same rule.
        /// </summary>
        protected override int SingleInsert(DbPaymentType item)
        {
            return _repository.Add(item) != null ? 1 : 0;
        }

        protected override int BulkUpdate(List<DbPaymentType> items)
        {
            return _repository.UpdateList(items);
        }

        protected override int SingleUpdate(DbPaymentType item)
        {
            return _repository.Update(item) != null ? 1 : 0;
        }

        protected override int BulkDelete(List<long> ids)
        {
            LogService.Warning(this, "Not supported");
            return 0;
        }

        protected override int SingleDelete(long id)
        {
            LogService.Warning(this, "Not supported");
            return 0;
        }

        /// <summary>
        /// A record exists when a stored payment type has the same Id; no other field is compared.
        /// </summary>
        protected override bool Exist(DbPaymentType item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }
    }
}
