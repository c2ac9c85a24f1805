/*
 * Runs one background synchronization pass. After a connection check it pages records from the
 * sync web API, hands each page to the export service as upserts and deletes, and stores the
 * highest imported id in global state so the next pass resumes after it. DoWork drives the pass,
 * and ImportFor loops until it gets an empty page, an error message or a cancel request. Finished
 * reports the outcome on the main thread. DoCancel sets the shared _toCancel flag that ImportFor
 * checks between pages, then waits for InProgress to clear before calling DoFinish.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.Sync
{
    public class SynchronizeServiceTask : BaseBackgroundTask<SynchronizeProgressEventArgs>

    {
        private readonly IGlobalState _globalState;
        private readonly IGlobalStateConfig _globalStateConfig;
        private readonly ISyncWebApi _syncWebApi;

        private readonly IFenritixExportService _fenritixExportService;
        private readonly IDialogService _dialogService;
        private DateTime? lastSyncDate;
        /// <summary>
        /// Set by DoCancel and read by ImportFor before and after each page. It is cleared at the
        /// start of a connected DoWork and when ImportFor honors it after committing a page.
        /// </summary>
        private bool _toCancel = false;
        /// <summary>
        /// When true, this suppresses the device-disabled exit in DoWork.
        /// </summary>
        private bool _stopped = false;
        /// <summary>
        /// Reset at the start of each DoWork and increased by ImportFor's count. Finished also
        /// sends it as the Total of the final progress report.
        /// </summary>
        private int _totalCount = 0;

        public SynchronizeServiceTask(IGlobalState globalState,
            ILogService logService, ISyncWebApi syncWebApi,
            IGlobalStateConfig globalStateConfig, IMainThreadService mainThreadService,
            IFenritixExportService fenritixExportService,
            IDialogService dialogService) : base(logService, mainThreadService)

        {
            try
            {
                _globalState = globalState;
                _globalStateConfig = globalStateConfig;
            }
            catch (Exception ex)
            {
                _logService?.Exception(this, ex);
            }

            _syncWebApi = syncWebApi;
            _fenritixExportService = fenritixExportService;
            _dialogService = dialogService;
        }

        public DateTime? LastSyncDate
        {
            get => lastSyncDate;
            // Raises PropertyChanged only when the value really differs, so assigning the date
            // after every page does not notify repeatedly.
            private set
            {
                var changedLastSyncDate = lastSyncDate != value;
                if (!changedLastSyncDate) return;
                lastSyncDate = value;
                RaisePropertyChanged(nameof(LastSyncDate));
            }
        }


        /// <summary>
        /// Turns any API exception into false, so DoWork treats it as offline and reports a failed
        /// result instead of throwing.
        /// </summary>
        private async Task<bool> CheckConnection()
        {
            try
            {
                return await _syncWebApi.CheckConnection();
            }
            catch (Exception ex)
            {
                _logService.Exception(ex, false);
                return false;
            }
        }
        /// <summary>
        /// Returns the number of records processed and the last imported id. For example, starting
        /// at 100 with one page of ids 101 to 150 gives (50, 150), and the next request asks for
        /// records after 150.
        /// </summary>
        private async Task<(int, long)> ImportFor(long lastImportedId, bool isInitialImport)
        {
            double processed = 0;
            while (true)
            {
                var watch = Stopwatch.StartNew();
                // Read again for every page; it falls back to 0 when the key is not configured.
                var batchSize = _globalStateConfig.GetDefaultValue("BatchSize", 0);
                var importResult =
                    await _syncWebApi.ImportPaged(new ImportRequest
                    {
                        LastImportId = lastImportedId,
                        TerminalId = "",
                        BatchSize = batchSize
                    });


                // A page with items is applied and the loop continues. A null or empty page ends
                // the loop, either with an error or with success.
                if (importResult.Items?.Any() == true)
                {
                    // Checked before the page is applied, so a page fetched after a cancel request
                    // is dropped and lastImportedId does not move past it.
                    if (_toCancel) break;
                    try
                    {
                        // Subscribes only while this page is processed so that export progress is
                        // forwarded. The finally block unsubscribes even on failure, so handlers
                        // do not pile up across pages.
                        _fenritixExportService.SubscribeEvents(OnProgress);
                        // Items carrying BosRecordData are inserts or updates. Items with null
                        // data are treated as deletions and go to ProcessDeleteRecords.
                        _fenritixExportService.ProcessInsertOrUpdateRecords(
                            importResult.Items.Where(x => x.BosRecordData != null).ToList(), lastImportedId,
                            isInitialImport);
                        _fenritixExportService.ProcessDeleteRecords(
                            importResult.Items.Where(x => x.BosRecordData == null).ToList(), lastImportedId);
                    }
                    catch (Exception ex)
                    {
                        _logService?.Exception(this, ex);
                        // Rethrown so DoWork records a failure, while LastSyncId stays at the last
                        // page that succeeded.
                        throw;
                    }
                    finally
                    {
                        _fenritixExportService.UnsubscribeEvents(OnProgress);
                    }

                    // Uses the maximum id rather than the last item, so item order within the page
                    // does not matter.
                    lastImportedId = importResult.Items.Max(x => x.Id);
                    // Saved after every page, so the work already committed is kept if a later
                    // page fails.
                    _globalState.LastSyncId = lastImportedId;
                    processed += importResult.Items.Count;

                    LastSyncDate = DateTime.Now;
                    _globalState.RaiseSynchronizationStateChanged(
                        new SyncProgress { Progress = importResult.Progress, Total = importResult.TotalRecords });
                    // This second check stops the loop after the page has been committed and
                    // clears the flag for the next run.
                    if (_toCancel)
                    {
                        _toCancel = false;
                        break;
                    }

                    watch.Stop();
                    continue;
                }

                // An empty page carrying an error message counts as a failure: an Error progress
                // event is raised, then the exception ends the pass.
                if (!string.IsNullOrEmpty(importResult.ErrorMessage))
                {
                    OnProgress(new SynchronizeProgressEventArgs(lastImportedId, nameof(SynchronizeServiceTask),
                        SynchronizeStatusEnum.Error, ImportActionEnum.None, importResult.ErrorMessage));
                    throw new InvalidOperationException(importResult.ErrorMessage);
                }
                // An empty page without an error means the import has caught up.
                OnProgress(new SynchronizeProgressEventArgs(lastImportedId, nameof(SynchronizeServiceTask),
                    SynchronizeStatusEnum.Success, ImportActionEnum.None, ""));
                break;
            }


            return ((int)processed, lastImportedId);
        }

        /// <summary>
        /// Gives the property name or names that identify a record of a type. User uses Id, and two
        /// types use composite keys joined by '|'. Any other type gets its type name plus "Id", so
        /// a type named Item gives "ItemId".
        /// </summary>
        private static string GetIdName(Type type)
        {
            switch (type)
            {
                case var t when t == typeof(User):
                    return nameof(User.Id);
                case var t when t == typeof(ItemAddon):
                    return $"{nameof(ItemAddon.MasterItemId)}|{nameof(ItemAddon.AddonItemId)}";
                case var t when t == typeof(ResellerBarcodeRange):
                    return $"{nameof(ResellerBarcodeRange.ResellerId)}|{nameof(ResellerBarcodeRange.BarcodeStart)}";
            }

            return type.Name + "Id";
        }

        /// <summary>
        /// Reads each '|'-separated property and joins the values with '_'. For
        /// "MasterItemId|AddonItemId" with values 5 and 9, it builds "5_9_" and then drops the
        /// trailing underscore, giving "5_9". A null value adds an empty segment.
        /// </summary>
        private static object GetPropValue(object src, string propNames)
        {
            var result = "";
            foreach (var propName in propNames.Split('|'))
            {
                result += src.GetType().GetProperty(propName)
                    .GetValue(src, null)?.ToString() + "_";
            }

            return result.Remove(result.Length-1);
        }

        public override async Task DoWork()
        {
            var watch = new Stopwatch();
            try
            {
                watch = Stopwatch.StartNew();
                _totalCount = 0;
                // The pass counts as initial only when no sync id is stored and FirstRun is still
                // set. The result is passed to ImportFor as isInitialImport.
                var firstRun = _globalState.LastSyncId == 0 && _globalState.FirstRun;
                if (firstRun)
                    _logService.Information(this, $"Running initial import", nameof(DoWork));
                try
                {
                    // When the connection check fails, a failed result with zero id and count is
                    // reported and no import runs.
                    if (await CheckConnection().ConfigureAwait(false))
                    {
                        // Set to true here and back to false by Finished on the main thread,
                        // whether the pass succeeds or fails.
                        _globalState.Synchronizing = true;
                        _globalState.RaiseSynchronizationStateChanged(
                            new SyncProgress { Progress = 0, Total = 0 });
                        _toCancel = false;
                        Exception exception = null;
                        try
                        {
                            // Seeding from global state means the setter raises a change only when
                            // a page is actually imported.
                            LastSyncDate = _globalState.LastSyncDate;
                            var importId = await ImportFor(_globalState.LastSyncId, firstRun).ConfigureAwait(false);
                            _totalCount += importId.Item1;
                            _globalState.LastSyncId = importId.Item2;
                            // The compound assignment clears FirstRun only after an initial import
                            // succeeds; on other runs it leaves the flag as it was.
                            _globalState.FirstRun &= !firstRun; // imported: a later sync from record 0 (a resync) updates the records, as after a restart
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                            _logService?.Exception(ex, false);
                        }
                        finally
                        {
                            if (exception == null)
                            {
                                // A deactivated device clears the stored date and sets the id to
                                // 0, so the next pass requests records from the start.
                                if (_globalState.Deactivated)
                                {
                                    _globalState.LastSyncDate = null;
                                    _globalState.LastSyncId = 0L;
                                }
                                else
                                {
                                    _globalState.LastSyncDate = DateTime.Now;
                                }

                                Finished(new SynchronizeResult(_globalState.LastSyncId, _totalCount, LastSyncDate, true,
                                    ""));
                                // If the device has an id but is no longer enabled, the user is
                                // told and the process exits. The exit is skipped when DeviceId is
                                // 0 or _stopped is true.
                                if (_globalState.DeviceId > 0 && !_globalState.IsEnabled && !_stopped)
                                {
                                    await _dialogService.ShowOkWithMainThread(
                                        "Device was disabled, application will exit.",
                                        FontIconEnum.Warning);
                                    Environment.Exit(0);
                                }
                            }
                            else
                            {
                                // The failure result carries the exception text. LastSyncId still
                                // holds the last page that was committed.
                                Finished(new SynchronizeResult(_globalState.LastSyncId, _totalCount, LastSyncDate, false,
                                    exception.ToString()));
                            }
                        }
                    }
                    else
                    {
                        Finished(new SynchronizeResult(0, 0, null, false, ""));
                    }
                }
                catch (Exception ex)
                {
                    _logService?.Exception(ex, false);
                }

                // The elapsed time includes the connection check and the dispatch to the main
                // thread.
                watch.Stop();

                var message =
                    $"Processed {_totalCount} records in {watch.ElapsedMilliseconds}, initial: {firstRun}";
                // Runs that import nothing log at Debug level, so idle polls do not fill the
                // information log.
                if (_totalCount == 0)
                {
                    _logService.Debug(this, message, nameof(DoWork));
                }
                else
                {
                    _logService.Information(this, message, nameof(DoWork));
                }
            }
            catch (Exception ex)
            {
                _logService?.Exception(ex, false);
            }
        }

        /// <summary>
        /// Queues work on the main thread: it clears Synchronizing, sends a final progress of 1
        /// with the total count, and invokes FinishedAction. Exceptions thrown by handlers are
        /// logged, not passed back to the caller.
        /// </summary>
        private void Finished(SynchronizeResult synchronizeResult)
        {
            _mainThreadService.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _globalState.Synchronizing = false;
                    _globalState.RaiseSynchronizationStateChanged(
                        new SyncProgress { Progress = 1, Total = _totalCount });
                    FinishedAction?.Invoke(synchronizeResult);
                }
                catch (Exception ex)
                {
                    _logService?.Exception(ex, false);
                }
            });
        }

        /// <summary>
        /// Reports a successful result with zero id and count, stamped with the current time.
        /// </summary>
        public override Task DoFinish()
        {
            Finished(new SynchronizeResult(0, 0, DateTime.Now, true, ""));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the cancel flag and returns a task that polls InProgress every 250 ms and calls
        /// DoFinish once it turns false, so a caller can await the full stop. ImportFor sees the
        /// flag only before and after each page.
        /// </summary>
        public Task DoCancel()
        {
            try
            {
                _toCancel = true;
                return Task.Run(() =>
                {
                    while (InProgress)
                    {
                        Thread.Sleep(250);
                    }

                    DoFinish();
                });

            }
            catch (Exception ex)
            {
                _logService?.Exception(ex, false);
                return Task.FromException(ex);
            }
        }
    }
}
