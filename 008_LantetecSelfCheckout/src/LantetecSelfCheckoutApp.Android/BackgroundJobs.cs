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
    }
}
