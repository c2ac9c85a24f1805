/*
 * Registers two background jobs with the injected job manager, but only once Initialize is called,
 * because the constructor just stores the three dependencies. The manager receives a key and a
 * lambda for each job, and it runs that lambda later.
 */
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Sync;

namespace Lantetec.SelfCheckout
{
    public class BackgroundJobs
    {

        private readonly IBackgroundJobManager _backgroundManager;
        private readonly IPosTicketProcessService _posTicketProcessService;
        private readonly SynchronizeServiceTask _synchronizeServiceTask;

        public BackgroundJobs(IBackgroundJobManager backgroundManager, IPosTicketProcessService posTicketProcessService, SynchronizeServiceTask synchronizeServiceTask)
        {
            _backgroundManager = backgroundManager;
            _posTicketProcessService = posTicketProcessService;
            _synchronizeServiceTask = synchronizeServiceTask;
        }

        /// <summary>Schedules the sync (the job that SyncService triggers by its name) and the upload of stored tickets.</summary>
        public void Initialize()
        {
            // The key is the string "SynchronizeServiceTask" from nameof, so renaming that class
            // also changes the name the job is reached by.
            _backgroundManager.ScheduleAsyncJob(nameof(SynchronizeServiceTask), () => _synchronizeServiceTask.Start(), start: false);
            // Each run calls Process again, with intervalSeconds set to 30.
            _backgroundManager.ScheduleAsyncJob(nameof(IPosTicketProcessService), () => _posTicketProcessService.Process(), intervalSeconds: 30);
        }
    }
}
