/*
 * Imports flight records into the flight repository by supplying the record type and the insert,
 * update and existence hooks of BaseImportHandler. Inserts and updates go straight to the
 * repository, and a flight exists when a stored row has the same Id. Both delete hooks only log a
 * warning and report zero rows.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class FlightImportHandler : BaseImportHandler<Flight>, IFlightImportHandler
    {
        public FlightImportHandler(IGlobalState globalState,
                                   ILogService logService,
                                   IRepository<Flight> repository,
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
            return FenritixExportRecordType.Flight;
        }

        protected override int BulkInsert(List<Flight> flights)
        {
            return _repository.AddList(flights);
        }

        /// <summary>
        /// A non-null result from Add counts as one inserted row; null counts as zero.
        /// </summary>
        protected override int SingleInsert(Flight flight)
        {
            return _repository.Add(flight) is null ? 0 : 1;
        }

        protected override int BulkUpdate(List<Flight> flights)
        {
            return _repository.UpdateList(flights);
        }

        /// <summary>
        /// Same mapping as SingleInsert: a non-null result from Update gives 1, null gives 0.
        /// </summary>
        protected override int SingleUpdate(Flight flight)
        {
            return _repository.Update(flight) is null ? 0 : 1;
        }

        /// <summary>
        /// Flights are not deleted here; the ids are ignored, a warning naming this method is
        /// logged, and 0 is returned so no row counts as removed.
        /// </summary>
        protected override int BulkDelete(List<long> ids)
        {
            LogService.Warning<FlightImportHandler>(this, "Not supported", nameof(BulkDelete));
            return 0;
        }

        /// <summary>
        /// Same behaviour as BulkDelete for a single id: log a warning and report zero rows.
        /// </summary>
        protected override int SingleDelete(long id)
        {
            LogService.Warning<FlightImportHandler>(this, "Not supported", nameof(SingleDelete));
            return 0;
        }

        protected override bool Exist(Flight flight)
        {
            return _repository.Any(s => s.Id == flight.Id);
        }
    }
}
