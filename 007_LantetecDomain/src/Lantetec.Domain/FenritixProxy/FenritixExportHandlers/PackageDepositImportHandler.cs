/*
 * Removes package deposit records, matching rows by Id; insert and update behaviour comes from the
 * base handler.
 */
namespace Lantetec.Domain.FenritixExportHandlers
{
    using System;
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Enums;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Repositories;
    using Lantetec.Domain.Sync;

    public class PackageDepositImportHandler : BaseImportHandler<PackageDeposit>, IPackageDepositImportHandler
    {
        public event Action<SynchronizeProgressEventArgs> OnProgressEvent;

        public PackageDepositImportHandler(IGlobalState globalState, ILogService logService, IRepository<FailedImportRecord> failedImportRepository, IRepository<PackageDeposit> packageDepositRepository)
            : base(globalState, logService, packageDepositRepository, failedImportRepository)
        {
        }

        protected override bool Exist(PackageDeposit item) => _repository.Any(s => s.Id == item.Id);

        protected override FenritixExportRecordType GetFenritixExportRecordType() => FenritixExportRecordType.PackageDeposit;
       
        protected override int BulkDelete(List<long> ids)
        {
            // Loads every deposit whose Id is in the list in one query and deletes them together.
            // Ids with no matching row are simply not in the loaded list, and the result is
            // whatever count DeleteList reports.
            IReadOnlyList<PackageDeposit> packageDepositsToDelete = _repository.GetAll(s => ids.Contains(s.Id));
            return _repository.DeleteList(packageDepositsToDelete);
        }

        protected override int SingleDelete(long id)
        {
            var packageDepositToDelete = _repository.Find(id);
            if (packageDepositToDelete != null)
            {
                _repository.Delete(packageDepositToDelete);
            }
            // Returns 1 whether or not a deposit with this id was found and deleted.
            return 1;
        }
    }
}
