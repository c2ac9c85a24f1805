namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Repositories;
    using Lantetec.Domain.Sync;

    /// <seealso cref="BaseImportHandler{Lantetec.Domain.Data.Location}" />
    /// <seealso cref="ILocationImportHandler" />
    public class LocationImportHandler : BaseImportHandler<Data.Location>, ILocationImportHandler
    {
        /// <summary>Initializes a new instance of the <see cref="LocationImportHandler"/> class.</summary>
        /// <param name="globalState">State of the global.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="repository">The repository.</param>
        /// <param name="failedImportRepository">The failed import repository.</param>
        public LocationImportHandler(IGlobalState globalState, ILogService logService, IRepository<Data.Location> repository, IRepository<FailedImportRecord> failedImportRepository) : base(globalState, logService, repository, failedImportRepository)
        { }

        /// <summary>Gets the type of the fenritix export record.</summary>
        protected override FenritixExportRecordType GetFenritixExportRecordType() => FenritixExportRecordType.Location;

        /// <summary>Exists the specified item.</summary>
        /// <param name="item">The item.</param>
        protected override bool Exist(Data.Location item)
        {
            // Existence is keyed on Id, the same key Find uses in the deletes below.
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>Bulks the delete.</summary>
        /// <param name="locationIds">The location ids.</param>
        protected override int BulkDelete(List<long> locationIds)
        {
            // The count is the number of ids passed in, not the number of rows confirmed deleted.
            // An empty list returns 0.
            int count = 0;
            foreach (long itemSubGroupId in locationIds)
            {
                // Each location is looked up and deleted separately, one Find per id.
                _repository.Delete(_repository.Find(itemSubGroupId));
                count++;
            }
            return count;
        }

        /// <summary>Singles the delete.</summary>
        /// <param name="locationId">The location identifier.</param>
        protected override int SingleDelete(long locationId)
        {
            // Returns 1 whatever Find located, so callers cannot tell a missing location from a
            // removed one.
            _repository.Delete(_repository.Find(locationId));
            return 1;
        }
    }
}
