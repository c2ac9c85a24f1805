/*
 * Reacts to failed HTTP responses. A 401 or 403 is treated as the device being deactivated: the
 * app stops background work, wipes the stored sale, global state and local database, and shows a
 * deactivation dialog whose button ends the process. The method returns false for these two codes
 * and true for every other code.
 */
using Alvono.Base.Base.ApiComunication;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using IDialogService = Alvono.Forms.Interfaces.IDialogService;

namespace Lantetec.Domain.Services
{
    public class HttpManagerInterceptor : IHttpManagerInterceptor
    {
        private readonly INavigationService _navigationService;
        private readonly IMainThreadService _mainThreadService;
        private readonly ILogService _logService;
        private readonly IDatabaseService _databaseService;
        private readonly CommandFactory _commandFactory;
        private readonly IBackgroundJobManager _backgroundJobManager;
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly ISaleStorage _saleStorage;

        public HttpManagerInterceptor(INavigationService navigationService,
                                     IMainThreadService mainThreadService,
                                     ILogService logService,
                                     ISaleStorage saleStorage,
                                     IGlobalState globalState,
                                     ILocalizer localizer,
                                     IBackgroundJobManager backgroundJobManager,
                                     IDatabaseService databaseService,
                                     IDialogService dialogService,
                                     CommandFactory commandFactory)
        {
            _navigationService = navigationService;
            _mainThreadService = mainThreadService;
            _logService = logService;
            _saleStorage = saleStorage;
            _globalState = globalState;
            _localizer = localizer;
            _backgroundJobManager = backgroundJobManager;
            _databaseService = databaseService;
            _commandFactory = commandFactory;
        }

        public async Task<bool> HandleNotSuccessStatusCodeAsync(HttpStatusCode statusCode, string url)
        {
            // Only these two codes trigger the reset; other failures pass straight through as
            // true.
            if (statusCode == HttpStatusCode.Unauthorized ||
                statusCode == HttpStatusCode.Forbidden)
            {
                _logService.Warning<HttpManagerInterceptor>($"Status code: {(int)statusCode}. Requested url: {url}");
                // Background jobs are stopped first, so they do not keep running while the sale,
                // global state and database are being cleared.
                _backgroundJobManager.Stop();
                _saleStorage.Remove();
                await _globalState.ClearGlobalState(true);
                // The database is deleted and then SQLite is initialized again, so the app is left
                // with a fresh, empty store rather than none.
                await _databaseService.EnsureDatabaseDeletedAsync();
                _databaseService.InitializeSqlite();

                // The dialog is built and shown on the main thread, because this handler may run
                // on a background thread after an HTTP call.
                await _mainThreadService.BeginInvokeOnMainThreadAsync(async () =>
                {
                    await _navigationService.ShowProgressDialog(false, new MessagePopupDialogViewModel(_localizer)
                    {
                        ButtonText = _localizer.Translate("Close"),
                        DialogTitle = _localizer.Translate("Deactivated"),
                        Message = _localizer.Translate("DeviceDeactivatedMessage"),
                        ShowButton = true,
                        ButtonCommand = _commandFactory.CreateCommand<HttpManagerInterceptor>("ClosingAppDueToForbidden", async () =>
                        {
                            // Kill ends the process at once, with no normal shutdown; this is the
                            // dialog's only action.
                            System.Diagnostics.Process.GetCurrentProcess().Kill();
                        })
                    });
                });

                // False is returned while the dialog may still be open, since only the main-thread
                // dispatch is awaited.
                return false;
            }

            return true;
        }
    }
}
