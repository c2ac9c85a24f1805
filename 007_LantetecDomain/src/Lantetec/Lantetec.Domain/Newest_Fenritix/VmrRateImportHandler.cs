/*
 * Imports VmrRate records through BaseImportHandler's override points. It supplies only the record
 * type and an existence check by VmrRateId, and leaves everything else to the base class.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class VmrRateImportHandler : BaseImportHandler<VmrRate>, IVmrRateImportHandler
    {
        public VmrRateImportHandler(IGlobalState globalState, ILogService logService,
            IRepository<VmrRate> repository,
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {

        }

        protected override bool Exist(VmrRate item)
        {
            // A rate counts as existing when any stored rate has the same VmrRateId.
            return _repository.Any(s => s.VmrRateId == item.VmrRateId);
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.VmrRate;
        }
    }
}
