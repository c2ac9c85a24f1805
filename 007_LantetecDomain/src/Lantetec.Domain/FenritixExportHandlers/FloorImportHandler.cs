/*
 * Imports floors together with their FloorObject children, using a second repository to keep the
 * children in step with each floor. On insert the children are written before their floor. On
 * update they are replaced outright by deleting every object whose FloorId matches and adding the
 * incoming ones. On delete they go before the floor itself. A floor exists when a stored row has
 * the same Id.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class FloorImportHandler : BaseImportHandler<Floor>, IFloorImportHandler
    {
        /// <summary>
        /// Repository for the objects that belong to a floor; each object links back to its floor
        /// through FloorId.
        /// </summary>
        private readonly IRepository<FloorObject> _objectRepository;
        public FloorImportHandler(IGlobalState globalState,
                                  ILogService logService,
                                  IRepository<Floor> repository,
                                  IRepository<FailedImportRecord> failedImportRepository,
                                  IRepository<FloorObject> objectRepository
                                 ) : base(globalState,
                                          logService,
                                          repository,
                                          failedImportRepository
                                         )
        {
            _objectRepository = objectRepository;
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.Floor;
        }

        protected override bool Exist(Floor item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        /// <summary>
        /// Adds each floor's objects first, with one AddList call per floor, and skips floors whose
        /// FloorObjects is null; the returned count comes from the floor AddList alone, not from
        /// the objects.
        /// </summary>
        protected override int BulkInsert(List<Floor> floors)
        {
            foreach (var floor in floors)
            {
                if (floor.FloorObjects != null)
                {
                    _objectRepository.AddList(floor.FloorObjects);
                }
            }
            return _repository.AddList(floors);
        }

        /// <summary>
        /// Objects are added one by one before the floor; the result is 1 when Add returns a
        /// non-null floor, else 0.
        /// </summary>
        protected override int SingleInsert(Floor floor)
        {
            if (floor.FloorObjects != null)
            {
                foreach (var obj in floor.FloorObjects)
                    _objectRepository.Add(obj);
            }
            return _repository.Add(floor) is null ? 0 : 1;
        }

        /// <summary>
        /// Replaces children rather than merging them: for each floor, every stored object with
        /// that FloorId is removed and then the incoming list is added. A floor sent with null
        /// FloorObjects ends with no objects. The count returned comes from the floor UpdateList
        /// only.
        /// </summary>
        protected override int BulkUpdate(List<Floor> floors)
        {
            foreach (Floor fl in floors)
            {
                _objectRepository.DeleteList(_objectRepository.GetAll(x => x.FloorId == fl.Id));
                if (fl.FloorObjects != null)
                {
                    _objectRepository.AddList(fl.FloorObjects);
                }
            }
            return _repository.UpdateList(floors);
        }

        /// <summary>
        /// Same replace-children rule as BulkUpdate for one floor, then 1 or 0 depending on whether
        /// Update returns non-null.
        /// </summary>
        protected override int SingleUpdate(Floor floor)
        {
            _objectRepository.DeleteList(_objectRepository.GetAll(x => x.FloorId == floor.Id));
            if (floor.FloorObjects != null)
            {
                _objectRepository.AddList(floor.FloorObjects);
            }
            return _repository.Update(floor) is null ? 0 : 1;
        }

        /// <summary>
        /// For each id the objects are deleted before the floor, and every DeleteList result is
        /// added to one total, so object rows and floor rows are counted together.
        /// </summary>
        protected override int BulkDelete(List<long> floorIds)
        {
            var number = 0;
            foreach (var floorId in floorIds)
            {
                number += _objectRepository.DeleteList(_objectRepository.GetAll(x => x.FloorId == floorId));
                number += _repository.DeleteList(_repository.GetAll(x => x.Id == floorId));
            }
            return number;
        }

        /// <summary>
        /// Same order and the same combined count as BulkDelete, for a single floor id.
        /// </summary>
        protected override int SingleDelete(long floorId)
        {
            return _objectRepository.DeleteList(_objectRepository.GetAll(x => x.FloorId == floorId))
                 + _repository.DeleteList(_repository.GetAll(x => x.Id == floorId));
        }
    }
}
