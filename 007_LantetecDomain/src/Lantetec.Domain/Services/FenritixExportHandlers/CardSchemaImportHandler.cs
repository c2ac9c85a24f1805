/*
 * Imports loyalty card schema records and treats two schemas as the same when their SchemaId
 * matches. Inserts and updates follow the base handler's rule of 1 row for a non-null repository
 * result and 0 otherwise. Deletes are not carried out: both delete paths only log a warning and
 * report 0 rows.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class CardSchemaImportHandler : BaseImportHandler<CardSchema>, ICardSchemaImportHandler
    {
        public CardSchemaImportHandler(IGlobalState globalState, ILogService logService, IRepository<CardSchema> repository, IRepository<FailedImportRecord> failedImportRepository) 
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.LoyaltyCardSchema;
        }

        /// <summary>
        /// Same as the base bulk insert: the repository's own count is returned unchanged.
        /// </summary>
        protected override int BulkInsert(List<CardSchema> schemas)
        {
            return _repository.AddList(schemas);
        }

        protected override int SingleInsert(CardSchema schema)
        {
            var result = _repository.Add(schema);
            if (result != null)
            {
                return 1;
            }
            return 0;
        }

        protected override int BulkUpdate(List<CardSchema> schemas)
        {
            return _repository.UpdateList(schemas);
        }

        protected override int SingleUpdate(CardSchema schema)
        {
            var result = _repository.Update(schema);
            if (result != null)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns without throwing, so HandleDelete never falls back to SingleDelete for this
        /// type. It raises one DeleteBulk success event with 0 rows.
        /// </summary>
        protected override int BulkDelete(List<long> ids)
        {
            LogService.Warning<CardSchemaImportHandler>(this, "Not supported");
            return 0;
        }

        protected override int SingleDelete(long id)
        {
            LogService.Warning<CardSchemaImportHandler>(this, "Not supported");
            return 0;
        }

        protected override bool Exist(CardSchema schema)
        {
            // Matching is on SchemaId only, so an exported schema with the same SchemaId updates
            // the stored one instead of adding a row.
            return _repository.Any(s => s.SchemaId == schema.SchemaId);
        }
    }
}
