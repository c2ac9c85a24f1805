/*
 * Screen view model that starts a synchronization and mirrors its progress. InitializeAsync
 * subscribes to the global state's SynchronizationStateChanged event before scheduling and
 * starting the sync service, so progress raised during Sync reaches the handler. Each event
 * updates the record count and progress values. Once the global state reports that synchronization
 * has stopped, the handler unsubscribes and navigates back on the main thread.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Base;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services.SaleServices;

namespace Lantetec.Domain.ViewModels
{
    public class SynchronizationViewModel : ViewModelBase
    {
        private readonly IGlobalState _globalState;
        private readonly IGlobalStateConfig _globalStateConfig;
        private readonly INavigationService _navigationService;
        private readonly SyncService _syncService;

        private int _totalRecords;
        private double _progress;
        private int _progressPercentage;

        public SynchronizationViewModel(
            IGlobalState globalState,
            IGlobalStateConfig globalStateConfig,
            INavigationService navigationService,
            SyncService syncService
            )
        {
            _globalState = globalState;
            _globalStateConfig = globalStateConfig;
            _navigationService = navigationService;
            _syncService = syncService;
        }

        public bool IsSynchronizing => _globalState.Synchronizing;

        /// <summary>
        /// Read from configuration on every access, with 0 passed as the default value.
        /// </summary>
        public int BatchSize => _globalStateConfig.GetDefaultValue("BatchSize", 0);

        public int TotalRecords
        {
            get => _totalRecords;
            private set
            {
                if (_totalRecords == value) return;
                _totalRecords = value;
                RaisePropertyChanged();
            }
        }
        public double Progress
        {
            get => _progress;
            private set
            {
                if (_progress == value) return;
                _progress = value;
                RaisePropertyChanged();
            }
        }
        public int ProgressPercentage
        {
            get => _progressPercentage;
            private set
            {
                if (_progressPercentage == value) return;
                _progressPercentage = value;
                RaisePropertyChanged();
            }
        }
        public override Task InitializeAsync()
        {
            _globalState.SynchronizationStateChanged += HandleOnSynchronizationStateChanged;
            _syncService.Schedule();
            _syncService.Sync();
            return Task.CompletedTask;
        }

        private void HandleOnSynchronizationStateChanged(object sender, SyncProgress progress)
        {
            // The stop check runs before the fields are updated, so the final event's totals are
            // still applied after navigation has been queued.
            if (!IsSynchronizing)
            {
                // Unsubscribing keeps later state changes from triggering another navigation from
                // this instance.
                _globalState.SynchronizationStateChanged -= HandleOnSynchronizationStateChanged;

                // the main POS's home screen (HomeViewModel) is not in this build: back to the page that started the sync
                BeginInvokeOnMainThread(
                    async () => await _navigationService.GoBackAsync());
            }

            TotalRecords = progress.Total;
            Progress = progress.Progress;
            // Progress is scaled by 100 and truncated, so 0.456 shows as 45 rather than 46.
            ProgressPercentage = (int)(Progress * 100);
        }
    }
}
