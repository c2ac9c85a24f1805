/*
 * Applies one batch of exported records to local storage for a single entity type T, choosing the
 * records whose record type the subclass names. HandleInsertOrUpdate deserializes the matching
 * records through GetItems, splits them into inserts and updates with the subclass's Exist test,
 * and writes each group in one bulk call. If a bulk call throws, it retries item by item.
 * HandleDelete does the same for deletes, using the records' keys. Every success raises
 * OnProgressEvent, and every failure is stored as a FailedImportRecord, reported as an Error
 * progress event and logged.
 */
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.FenritixExportHandlers
{
    /// <summary>
    /// Subclasses must supply the record type and the identity test. They can override the bulk and
    /// single write steps, and the per-item hook, to change how rows are stored or counted.
    /// </summary>
    public abstract class BaseImportHandler<T> : IBaseImportHandler where T : class
    {
        protected readonly ILogService LogService;
        protected readonly IRepository<T> _repository;
        /// <summary>
        /// Receives one FailedImportRecord for each record that could not be deserialized,
        /// inserted, updated or deleted.
        /// </summary>
        protected readonly IRepository<FailedImportRecord> _failedImportRepository;
        protected readonly IGlobalState GlobalState;

        /// <summary>
        /// Raised for each successful bulk or single write and for each logged failure. The args
        /// carry lastImportedId, the row count, typeof(T), the affected items, a status, the action
        /// and a message.
        /// </summary>
        public event Action<SynchronizeProgressEventArgs> OnProgressEvent;

        protected BaseImportHandler(IGlobalState globalState, ILogService logService, IRepository<T> repository, IRepository<FailedImportRecord> failedImportRepository)
        {
            GlobalState = globalState;
            LogService = logService;
            _repository = repository;
            _failedImportRepository = failedImportRepository;
        }

        /// <summary>
        /// Decides whether an imported item is already stored. It is called only on non-initial
        /// imports, once per item, to route that item to the update list instead of the insert
        /// list.
        /// </summary>
        protected abstract bool Exist(T item);

        protected void OnProgress(SynchronizeProgressEventArgs e)
        {
            OnProgressEvent?.Invoke(e);
        }

        /// <summary>
        /// Used by both GetItems and GetIds, so inserts, updates and deletes all select the same
        /// record type from the shared batch.
        /// </summary>
        protected abstract FenritixExportRecordType GetFenritixExportRecordType();

        private void LogExceptions(Exception ex)
        {
            LogService?.Exception<SynchronizeServiceTask>(ex);
        }

        public void HandleInsertOrUpdate(List<IImportResultItem> fenritixExports, long lastImportedId, bool isInitialImport)
        {
            List<T> items = GetItems(fenritixExports, lastImportedId);
            // A batch with no records of this type, or none that deserialized, ends here without
            // writing anything or raising an event.
            if (items is null || !items.Any())
            {
                return;
            }

            List<T> insertList = new();
            List<T> updateList = new();
            // On an initial import, Exist is skipped and every item goes to the insert list, so
            // nothing is updated.
            if (isInitialImport)
            {
                insertList = items;
            }
            else
            {
                foreach (T item in items)
                {
                    if (!Exist(item))
                    {
                        insertList.Add(item);
                    }
                    else
                    {
                        updateList.Add(item);
                    }
                }
            }
            
            if (insertList.Any())
            {
                try
                {
                    // The whole list is tried at once. On success one event reports the count,
                    // with the list wrapped in an outer list as its payload.
                    int rowsAffected = BulkInsert(insertList);

                    OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                        new List<List<T>> { insertList }, SynchronizeStatusEnum.Success, ImportActionEnum.InsertBulk, ""));
                }
                catch (Exception)
                {
                    // Any bulk failure falls back to inserting each item on its own. One bad item
                    // then fails alone while the rest are still inserted and reported one by one.
                    foreach (T item in insertList)
                    {
                        try
                        {
                            int rowsAffected = SingleInsert(item);

                            OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                                new List<T> { item }, SynchronizeStatusEnum.Success,
                                ImportActionEnum.Insert, ""));
                        }
                        catch (Exception ex)
                        {
                            // Ignoring reference loops keeps serialization of an entity with
                            // back-references from throwing inside the catch block.
                            string itemAsString = JsonConvert.SerializeObject(item, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                            // default here is null for the long? key, because a deserialized
                            // entity's key is not known to this base class.
                            LogFailedImportRecord(itemAsString, default, ex, lastImportedId, ImportActionEnum.Insert);
                        }
                    }
                }
            }
            // Updates run after all inserts, with the same bulk-then-single fallback.
            if (updateList.Any())
            {
                try
                {
                    int rowsAffected = BulkUpdate(updateList);

                    OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                        new List<List<T>> { updateList }, SynchronizeStatusEnum.Success, ImportActionEnum.UpdateBulk, ""));

                }
                catch (Exception)
                {
                    foreach (T item in updateList)
                    {
                        try
                        {
                            int rowsAffected = SingleUpdate(item);

                            OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                                new List<T> { item }, SynchronizeStatusEnum.Success,
                                ImportActionEnum.Update, ""));
                        }
                        catch (Exception ex)
                        {
                            string itemAsString = JsonConvert.SerializeObject(item, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
                            LogFailedImportRecord(itemAsString, default, ex, lastImportedId, ImportActionEnum.Update);
                        }
                    }
                }
            }
        }

        protected virtual int BulkInsert(List<T> items)
        {
            return _repository.AddList(items);
        }

        /// <summary>
        /// Converts the repository's returned object into a row count: 1 when Add returns an
        /// object, 0 when it returns null.
        /// </summary>
        protected virtual int SingleInsert(T item)
        {
            var result = _repository.Add(item);
            if (result == null)
            {
                return 0;
            }
            return 1;
        }

        protected virtual int BulkUpdate(List<T> items)
        {
            return _repository.UpdateList(items);
        }

        protected virtual int SingleUpdate(T item)
        {
            var result = _repository.Update(item);
            if (result == null)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Called right after each successful deserialization, with both the entity and its source
        /// record, so a subclass can copy extra fields from the record. The base version does
        /// nothing.
        /// </summary>
        protected virtual void PostProcessFenritixItem(T t, IImportResultItem re)
        {
            return;
        }

        protected virtual List<T> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            List<T> importedData = new();
            FenritixExportRecordType exportRecordType = GetFenritixExportRecordType();
            // FilterByType keeps only the records for this handler's type, so one mixed batch can
            // be passed to every handler.
            var items = fenritixExports.FilterByType(exportRecordType);

            foreach (var re in items)
            {
                try
                {
                    // IgnoreAndPopulate makes members missing from the JSON take their
                    // DefaultValue attribute values instead of the type defaults.
                    T item = JsonConvert.DeserializeObject<T>(re.BosRecordData,
                       new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate });

                    importedData.Add(item);
                    // The item is already in the result list before the hook runs. If the hook
                    // throws, the item still gets imported and a failure record is also logged for
                    // it.
                    PostProcessFenritixItem(item, re);
                }
                catch (Exception ex)
                {
                    // Deserialization failures carry the raw JSON and the record key, with action
                    // None, because no write was tried.
                    LogFailedImportRecord(re.BosRecordData, re.BosRecordKey, ex, lastImportedId, ImportActionEnum.None);
                }
            }
            return importedData;
        }

        public void HandleDelete(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            // Deletes need no payload, only the keys of this type's records.
            List<long> ids = GetIds(fenritixExports);
            if (ids is null || !ids.Any())
            {
                return;
            }

            try
            {
                // The whole id list is deleted at once. The progress payload is a one-element list
                // that holds the id list.
                int rowsAffected = BulkDelete(ids);
                OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                        new List<object> { ids }, SynchronizeStatusEnum.Success, ImportActionEnum.DeleteBulk, ""));
            }
            catch (Exception)
            {
                // If BulkDelete throws, each id is retried alone, and each id that still fails
                // gets its own failure record with null data.
                foreach (long id in ids)
                {
                    try
                    {
                        int rowsAffected = SingleDelete(id);

                        OnProgress(new SynchronizeProgressEventArgs(lastImportedId, rowsAffected, typeof(T),
                            new List<object> { id }, SynchronizeStatusEnum.Success,
                            ImportActionEnum.Delete, ""));
                    }
                    catch (Exception ex)
                    {
                        LogFailedImportRecord(null, id, ex, lastImportedId, ImportActionEnum.Delete);
                    }
                }
            }
        }

        /// <summary>
        /// By default, bulk delete is a sum over SingleDelete. For ids {4, 9}, the result is 1 + 1
        /// = 2.
        /// </summary>
        protected virtual int BulkDelete(List<long> ids) => ids.Sum(SingleDelete);

        private List<long> GetIds(List<IImportResultItem> fenritixExports)
        {
            List<long> idList = new List<long>();
            try
            {
                // A record's key serves as the entity id to delete.
                idList = fenritixExports.FilterByType(GetFenritixExportRecordType()).Select(u => u.BosRecordKey).ToList();
            }
            catch (Exception ex)
            {
                // If filtering or selecting throws, the assignment never happens and the empty
                // list is returned, so HandleDelete stops at its empty check.
                LogExceptions(ex);
            }
            return idList;
        }

        protected void LogFailedImportRecord(string bosRecordData, long? id, Exception e, long lastImportedId, ImportActionEnum action = ImportActionEnum.None)
        {
            // GetAllMessages on the exception gives the text stored in Error and included in the
            // log line.
            string exceptionErrorMessage = e.GetAllMessages();
            FailedImportRecord failedRecord = new()
            {
                Created = DateTime.Now,
                LastProcessed = DateTime.Now,
                BosRecordData = bosRecordData,
                BosRecordKey = id,
                Error = exceptionErrorMessage,
                ItemType = typeof(T).Name
            };

            // The failed record is saved before the event is raised and before the error is
            // logged.
            _failedImportRepository.Add(failedRecord);

            // For example, for type Currency with data {"a":1}, id 5 and message "boom", this
            // gives "Currency={"a":1} id=5 -> boom". A null id leaves nothing after "id=".
            var failParam = typeof(T).Name + "=" + bosRecordData + " id=" + id + " -> " + exceptionErrorMessage;

            // The failure is reported with 0 rows and Error status. Its payload holds the raw data
            // and the id, either of which may be null.
            OnProgress(new SynchronizeProgressEventArgs(lastImportedId, 0, typeof(T),
                new List<object> { bosRecordData, id }, SynchronizeStatusEnum.Error, action, failParam));

            LogService?.Error<SynchronizeServiceTask>(failParam);
        }

        /// <summary>
        /// Always reports 1 row, whatever Delete did with the found entity.
        /// </summary>
        protected virtual int SingleDelete(long id)
        {
            _repository.Delete(_repository.Find(id));
            return 1;
        }
    }
}
