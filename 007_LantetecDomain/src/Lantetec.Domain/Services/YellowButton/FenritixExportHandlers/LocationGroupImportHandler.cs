namespace Lantetec.Domain.FenritixExportHandlers
{
    using Alvono.Base.Enum;
    using Alvono.Forms.Interfaces;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using Lantetec.Domain.Data;
    using Lantetec.Domain.Interfaces;
    using Lantetec.Domain.Repositories;
    using Lantetec.Domain.Sync;

    /// <seealso cref="Lantetec.Domain.FenritixExportHandlers.BaseImportHandler{Lantetec.Domain.Data.LocationGroup}" />
    /// <seealso cref="Lantetec.Domain.FenritixExportHandlers.ILocationGroupImportHandler" />
    public class LocationGroupImportHandler : BaseImportHandler<LocationGroup>, ILocationGroupImportHandler
    {
        private readonly IRepository<LocationGroupLocation> _repositoryLocationGroupLocation;

        private readonly IRepository<LocationGroupItemTag> _repositoryLocationGroupItemTag;
        /// <summary>Initializes a new instance of the <see cref="LocationGroupImportHandler"/> class.</summary>
        /// <param name="globalState">State of the global.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="repository">The repository.</param>
        /// <param name="failedImportRepository">The failed import repository.</param>
        /// <param name="repositoryLocationGroupLocation">The location group location repository.</param>
        /// <param name="repositoryLocationGroupItemTag">The location group item tag repository.</param>
        public LocationGroupImportHandler(IGlobalState globalState, ILogService logService, ILocationGroupRepository repository, IRepository<FailedImportRecord> failedImportRepository, IRepository<LocationGroupLocation> repositoryLocationGroupLocation, IRepository<LocationGroupItemTag> repositoryLocationGroupItemTag) : base(globalState, logService, repository, failedImportRepository)
        {
            // These repositories are kept for location group locations and item tags. The insert
            // and delete paths here act only through the base repository.
            _repositoryLocationGroupLocation = repositoryLocationGroupLocation;
            _repositoryLocationGroupItemTag = repositoryLocationGroupItemTag;
        }

        /// <summary>Gets the type of the fenritix export record.</summary>
        protected override FenritixExportRecordType GetFenritixExportRecordType() => FenritixExportRecordType.LocationGroup;

        protected override int SingleInsert(LocationGroup item)
        {

            // Defers entirely to the base insert, so the location group is stored exactly as the
            // base class stores it.
            return base.SingleInsert(item);

        }

        /// <summary>Bulks the delete.</summary>
        /// <param name="ids">The identifiers.</param>
        protected override int BulkDelete(List<long> ids)
        {
            // The count is the number of ids passed in, not the number of rows confirmed deleted.
            // An empty list returns 0.
            int count = 0;
            foreach (long itemSubGroupId in ids)
            {
                // Each group is found and deleted separately, one Find per id.
                _repository.Delete(_repository.Find(itemSubGroupId));
                count++;
            }
            return count;
        }

        /// <summary>Exists the specified item.</summary>
        /// <param name="item">The item.</param>
        protected override bool Exist(LocationGroup item)
        {
            // Existence is keyed on Id, the same key used by Find in the deletes.
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>Singles the delete.</summary>
        /// <param name="id">The identifier.</param>
        protected override int SingleDelete(long id)
        {
            // Returns 1 whatever Find located.
            _repository.Delete(_repository.Find(id));
            return 1;
        }
    }
}
