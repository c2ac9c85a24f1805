/*
 * Runs an asynchronous synchronization step supplied by the caller and exposes a bindable
 * IsSynchronizing flag while it runs. Exceptions from the step are logged and not rethrown.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Base;

namespace Alvono.Forms.ViewModels
{
    public class SyncViewModel : ViewModelBase
    {
        private readonly ILogService _logService;
        private bool _isSynchronizing;

        public SyncViewModel(ILogService logService)
        {
            _logService = logService;
        }

        public bool IsSynchronizing
        {
            get => _isSynchronizing;
            // The setter is private, so only RunSynchronization changes the flag.
            private set
            {
                if (_isSynchronizing == value)
                    return;
                _isSynchronizing = value;
                RaisePropertyChanged(nameof(IsSynchronizing));
            }
        }

        /// <summary>
        /// The flag is set before the await and reset in finally, so it goes back to false whether
        /// the step succeeds or throws. A null delegate also throws inside the try and is logged.
        /// </summary>
        public async Task RunSynchronization(Func<Task> sync)
        {
            IsSynchronizing = true;
            try
            {
                await sync();
            }
            catch (Exception e)
            {
                _logService.Exception<SyncViewModel>(e);
            }
            finally 
            {
                IsSynchronizing = false; 
            }
            
        }
    }
}
