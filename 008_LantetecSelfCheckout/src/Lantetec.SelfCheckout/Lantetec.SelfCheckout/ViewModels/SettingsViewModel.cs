/*
 * Settings screen model that shows the company and location and the time of the last
 * synchronization. It also offers exit, a reprint of the last sale and a full resync. The sync
 * text is built once in the constructor and again each time the global state reports a
 * synchronization change through the subscribed handler. Exit kills the process only after the
 * user confirms the dialog.
 */
using Alvono.Base.Common.Enums;
using Alvono.Forms;
using Alvono.Forms.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Base;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.SaleServices;
using System;
using System.Windows.Input;

namespace Lantetec.SelfCheckout.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private string companyAndLocationName;
        private object lastSyncInfo;

        public SettingsViewModel(
            IGlobalState globalState,
            IDialogService dialogService,
            ILocalizer localizer,
            CommandFactory commandFactory,
            ReprintService reprintService,
            SyncService syncService)
        {
            // The ?? fallback covers only the location. With CompanyName X and LocationName null,
            // the text is X, a dash, then the translated Unknown word. A null company leaves the
            // part before the dash empty.
            this.CompanyAndLocationName = $"{globalState?.CompanyName} - {globalState?.LocationName ?? localizer.Translate("Unknown")}";

            this.RefreshLastSyncInfo(globalState, localizer);

            this.ShutDownCommand = commandFactory.CreateCommand<SettingsViewModel>(
                                                        "Exit",
                                                        async () =>
                                                        {
                                                            if (await dialogService.Confirm(localizer.Translate("ReallyExit"),
                                                                localizer.Translate("ClosingApplication"),
                                                                localizer.Translate("Ok"),
                                                                localizer.Translate("Back")))
                                                            {
                                                                // This terminates the process at once rather than
                                                                // closing pages.
                                                                System.Diagnostics.Process.GetCurrentProcess().Kill();
                                                            }
                                                        });

            // The handler stays attached to globalState and keeps this view model reachable from
            // it for as long as that object lives.
            globalState.SynchronizationStateChanged += (s, e) =>
            {
                this.RefreshLastSyncInfo(globalState, localizer);
                // This is raised even when the setter skipped an unchanged value, so bindings
                // re-read the text on every sync change.
                this.RaisePropertyChanged(nameof(this.LastSyncInfo));
            };

            this.ReprintLastSaleCommand = commandFactory.CreateCommand<SettingsViewModel>(
                "ReprintLastSale",
                async () =>
                {
                    await reprintService.ReprintLastSale();
                });

            this.ResyncCommand = commandFactory.CreateCommand<SettingsViewModel>(
                "Resync",
                () =>
                {
                    // The stored sync id is zeroed before Sync is called, so that call sees zero
                    // as the last sync id.
                    globalState.LastSyncId = 0;
                    syncService.Sync();
                });
        }

        public ICommand ShutDownCommand { get; }

        public ICommand ReprintLastSaleCommand { get; }

        public ICommand ResyncCommand { get; }

        public string CompanyAndLocationName
        {
            get { return this.companyAndLocationName; }
            private set
            {
                if (string.Equals(this.companyAndLocationName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.companyAndLocationName = value;
                this.RaisePropertyChanged(nameof(this.CompanyAndLocationName));
            }
        }

        public object LastSyncInfo
        {
            get { return this.lastSyncInfo; }
            private set
            {
                if (Equals(this.lastSyncInfo, value))
                {
                    return;
                }

                this.lastSyncInfo = value;
                this.RaisePropertyChanged(nameof(this.LastSyncInfo));
            }
        }

        private void RefreshLastSyncInfo(IGlobalState globalState, ILocalizer localizer)
        {
            // The text stays the translated NotSynced text when no sync date is stored.
            string lastSyncInfo = localizer.Translate("NotSynced");

            if (globalState.LastSyncDate != null)
            {
                // A sync from today shows only its time after the SynchronizedAt label and a
                // colon. A sync from an earlier day also shows the date, both formatted through
                // GlobalConstants.
                lastSyncInfo = $"{localizer.Translate("SynchronizedAt")}: " +
                    (globalState.LastSyncDate.Value.Date == DateTime.Now.Date
                        ? GlobalConstants.FormatTime(globalState.LastSyncDate.Value)
                        : GlobalConstants.FormatDateTime(globalState.LastSyncDate.Value));
            }

            if (this.LastSyncInfo != lastSyncInfo)
            {
                this.LastSyncInfo = lastSyncInfo;
            }
        }
    }
}
