/*
 * Routes AgeGroup import records onto the AgeGroup repository by overriding the insert, update,
 * delete and existence hooks of BaseImportHandler, tagged with FenritixExportRecordType.AgeGroup.
 * Each hook returns how many rows it affected. Bulk hooks pass the repository's own count straight
 * through. Single hooks turn a non-null repository result into 1 and a null result into 0. Deletes
 * are not carried out: both delete hooks only log a warning and report 0.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class AgeGroupImportHandler : BaseImportHandler<AgeGroup>, IAgeGroupImportHandler
    {
        public AgeGroupImportHandler(IGlobalState globalState, ILogService logService, IRepository<AgeGroup> repository,
            IRepository<FailedImportRecord> failedImportRepository) : base(globalState, logService, repository, failedImportRepository)
        {

        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.AgeGroup;
        }

        protected override int BulkInsert(List<AgeGroup> entities)
        {
            return _repository.AddList(entities);
        }

        protected override int SingleInsert(AgeGroup entity)
        {
            if (_repository.Add(entity) != null)
            {
                return 1;
            }
            return 0;
        }

        protected override int BulkUpdate(List<AgeGroup> entities)
        {
            return _repository.UpdateList(entities);
        }

        protected override int SingleUpdate(AgeGroup entity)
        {
            if (_repository.Update(entity) != null)
            {
                return 1;
            }

            return 0;
        }

        protected override int BulkDelete(List<long> ids)
        {
            LogService.Warning(this, "Not supported", nameof(BulkDelete));
            return 0;
        }

        protected override int SingleDelete(long id)
        {
            LogService.Warning(this, "Not supported", nameof(SingleDelete));
            return 0;
        }

        /// <summary>
        /// Existence is decided by Id alone. An incoming age group whose Id matches a stored one
        /// counts as existing, whatever its other fields hold.
        /// </summary>
        protected override bool Exist(AgeGroup entity)
        {
            return _repository.Any(s => s.Id == entity.Id);
        }
    }
}
