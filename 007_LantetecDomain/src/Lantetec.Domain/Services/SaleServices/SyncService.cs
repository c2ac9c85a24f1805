/*
 * Registers the till's background jobs with IBackgroundJobManager under fixed string names and
 * exposes two ways to run the synchronize job. Schedule registers four jobs: synchronization, POS
 * ticket processing, ticket barcode range import and transaction cleanup. Sync starts the
 * synchronize job through StartJob, and Resync calls TriggerJob on it. Both refer to the job only
 * by the name used in Schedule, so they depend on that registration. Several injected services are
 * stored but not used by these methods.
 */
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Ticketstorage.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class SyncService
    {
        private readonly IBackgroundJobManager _backgroundJobManager;
        private readonly IGlobalState _globlaState;
        private readonly IPosTicketProcessService _posTicketProcessService;
        private readonly IGlobalStateConfig _globalStateConfig;
        private readonly IFenritixExportHubService _fenritixExportHubService;
        private readonly ITicketBarcodeRangeService _ticketBarcodeRangeService;
        private readonly ITransactionProcessService _transactionProcessService;
        private readonly IKitchenScreenService _kitchenScreenService;
        private readonly ITransactionCleanupService _transactionCleanupService;
        private readonly BaseBackgroundTask<LocationChangedEventArgs> _locationBackgroundTask;
        private readonly Sync.SynchronizeServiceTask _synchronizeServiceTask;

        public SyncService(IBackgroundJobManager backgroundJobManager, IGlobalState globlaState,
            IPosTicketProcessService posTicketProcessService, IGlobalStateConfig globalStateConfig, IFenritixExportHubService fenritixExportHubService,
            ITicketBarcodeRangeService ticketBarcodeRangeService, ITransactionProcessService transactionProcessService, IKitchenScreenService kitchenScreenService,
            ITransactionCleanupService transactionCleanupService, BaseBackgroundTask<LocationChangedEventArgs> locationBackgroundTask, Sync.SynchronizeServiceTask synchronizeServiceTask)
        {
            _backgroundJobManager = backgroundJobManager;
            _globlaState = globlaState;
            _posTicketProcessService = posTicketProcessService;
            _globalStateConfig = globalStateConfig;
            _fenritixExportHubService = fenritixExportHubService;
            _ticketBarcodeRangeService = ticketBarcodeRangeService;
            _transactionProcessService = transactionProcessService;
            _kitchenScreenService = kitchenScreenService;
            _transactionCleanupService = transactionCleanupService;
            _locationBackgroundTask = locationBackgroundTask;
            _synchronizeServiceTask = synchronizeServiceTask;
        }

        /// <summary>Schedules the till's background jobs; each runs once it is started (Sync, or StartJob by its name).</summary>
        public void Schedule()
        {
            // Job names are plain strings matching the type names. Resync and Sync use
            // "SynchronizeServiceTask" literally, so renaming it here requires changing them too.
            _backgroundJobManager.ScheduleAsyncJob("SynchronizeServiceTask", () => _synchronizeServiceTask.Start(), start: false);
            _backgroundJobManager.ScheduleAsyncJob("IPosTicketProcessService", () => _posTicketProcessService.Process(), start: false);
            _backgroundJobManager.ScheduleAsyncJob("ITicketBarcodeRangeService", () => _ticketBarcodeRangeService.Import(), start: false);
            _backgroundJobManager.ScheduleAsyncJob("ITransactionCleanupService", () => _transactionCleanupService.CleanupAsync(), start: false);
        }

        public void Resync()
        {
            // Goes through TriggerJob rather than StartJob, unlike Sync below.
            _backgroundJobManager.TriggerJob("SynchronizeServiceTask");
        }

        public void Sync()
        {
            // Same job name as in Schedule and Resync.
            _backgroundJobManager.StartJob("SynchronizeServiceTask");
        }
    }
}
