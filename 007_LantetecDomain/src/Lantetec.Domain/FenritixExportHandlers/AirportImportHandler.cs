/*
 * Routes Airport import records onto the Airport repository, tagged with
 * FenritixExportRecordType.Airport, through the BaseImportHandler hooks. Bulk insert and update
 * return the repository's own affected count. Single insert and update report 1 when the
 * repository hands back a non-null result and 0 otherwise. Neither delete hook removes anything;
 * each logs a "Not supported" warning and returns 0.
 */
using System.Collections.Generic;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class AirportImportHandler : BaseImportHandler<Airport>, IAirportImportHandler
    {
        public AirportImportHandler(IGlobalState globalState, ILogService logService, IRepository<Airport> repository,
            IRepository<FailedImportRecord> failedImportRepository) : base(globalState, logService, repository, failedImportRepository)
        {
            
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Airport;
        }

        protected override int BulkInsert(List<Airport> airports)
        {
            return _repository.AddList(airports);
        }

        protected override int SingleInsert(Airport airport)
        {
            if (_repository.Add(airport) != null)
            {
                return 1;
            }
            return 0;
        }

        protected override int BulkUpdate(List<Airport> airports)
        {
            return _repository.UpdateList(airports);
        }

        protected override int SingleUpdate(Airport airport)
        {
            if (_repository.Update(airport) != null)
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
        /// Matching is by Id only. Two airports with equal Ids count as the same record even if
        /// their other fields differ.
        /// </summary>
        protected override bool Exist(Airport airport)
        {
            return _repository.Any(s => s.Id == airport.Id);
        }
    }
}
