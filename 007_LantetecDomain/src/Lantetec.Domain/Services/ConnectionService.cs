/*
 * Keeps the global offline flag in step with network state. A connectivity event or a
 * CheckIsOnline call pings the back office through IsAlive when the device reports a connection.
 * Any failed ping or lost connection marks the app offline. The change handler is subscribed in
 * the constructor.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;


namespace Lantetec.Domain.Services
{
    public class ConnectionService : IConnectionService
    {
        private BosApiService _bosApiService;
        private IGlobalState _globalState;
        private ILogService _logService;
        private readonly IConnectivity _connectivity;
        public ConnectionService(BosApiService webApiVeltaZaService, IGlobalState globalState, ILogService logService, IConnectivity connectivity)
        {
            _bosApiService = webApiVeltaZaService;
            _globalState = globalState;
            _logService = logService;
            _connectivity = connectivity;
            _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// With no device connection the server is not contacted and IsOffline is left as it was.
        /// Only CheckConnectivity and the event handler change it.
        /// </summary>
        public Task<bool> CheckIsOnline()
        {
            if (_connectivity.IsConnected) return CheckConnectivity();
            return Task.FromResult(false);
        }

        private async Task<bool> CheckConnectivity()
        {
            var alive = false;
            try
            {
                alive = await _bosApiService.IsAlive();
            }
            catch
            {
                _globalState.IsOffline = true;
                return false;
            }
            _globalState.IsOffline = !alive;
            return alive;
        }

        /// <summary>
        /// The event raiser cannot await this async void handler, so every exception, including one
        /// from CheckConnectivity, is caught and logged here.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, bool connected)
        {
            try
            {
                if (connected)
                {
                    await CheckConnectivity();
                }
                else
                {
                    _globalState.IsOffline = true;
                }
            }
            catch (Exception ex)
            {
                _logService.Exception<ConnectionService>(ex, true, nameof(Connectivity_ConnectivityChanged));
            }
        }

        /// <summary>
        /// Determines if wireless connection is connected- if internet connection is wifi connection.
        /// </summary>
        /// <returns><c>true</c>, if wifi connection is connected, <c>false</c> otherwise.</returns>
        public bool CheckWifiConnection()
        {
            return _connectivity.CheckConnection(true);
        }

    }
}
