/*
 * Forwards cash drawer requests to a connected app service as ValueSet messages and reads back the
 * replies. One shared instance holds the logger and the connection and is created on first use of
 * Current. Call SetLogger and SetConnection before OpenDrawerAsync, which uses both, and
 * SetConnection before GetDrawerNamesAsync. Close asks the other side to close, and Dispose
 * releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Windows.Storage;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.UWP
{
    public class UwpWindowsPlatformService
    {
        private ILogService _logService;
        private static UwpWindowsPlatformService _platformService;
        private UwpWindowsPlatformService()
        {
        }
        public static UwpWindowsPlatformService Current
        {
            get
            {
                return _platformService ?? (_platformService = new UwpWindowsPlatformService());
            }
        }

        private AppServiceConnection _connection;

        public void SetLogger(ILogService logService)
        {
            _logService = logService;
        }
        public Task SetConnection(AppServiceConnection connection)
        {
            _connection = connection;
            return Task.CompletedTask;
        }
        public async Task<bool> OpenDrawerAsync(string drawerName)
        {
            // A null name returns false without logging or sending anything.
            if (drawerName == null) return false;
            _logService.Information<UwpWindowsPlatformService>($"Opening drawer {drawerName}:", nameof(OpenDrawerAsync));
            var response = await _connection.SendMessageAsync(new ValueSet() { { "OpenDrawer", drawerName } });
            // A failed send or a reply without "Status" gives false. The "Status" value must be a
            // bool, or the cast throws.
            if (response.Status == AppServiceResponseStatus.Success && response.Message.TryGetValue("Status", out var r))
            {
                return (bool)r;
            }
            return false;
        }
        public async Task<IEnumerable<string>> GetDrawerNamesAsync()
        {
            var response = await _connection.SendMessageAsync(new ValueSet() { { "Drawers", string.Empty } });
            if (response.Status == AppServiceResponseStatus.Success && response.Message.TryGetValue("Drawers", out var r))
            {
                // If the send fails or the key is missing, an empty list is returned rather than
                // null.
                return (string[])r;
            }
            return new List<string>();
        }
        /// <summary>
        /// Callers cannot await this async void method, so errors from the send are caught and
        /// logged here.
        /// </summary>
        public async void Close()
        {
            try
            {
                await _connection?.SendMessageAsync(new ValueSet() { { "Close", string.Empty } });
            }
            catch (Exception e)
            {
                _logService.Exception<UwpWindowsPlatformService>(e, false, nameof(Close));
            }
        }

        public void Dispose()
        {
            _connection?.Dispose();
        }
    }
}
