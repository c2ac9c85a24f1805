/*
 * Finds this machine's local IPv4 address from the interfaces reported by
 * System.Net.NetworkInformation and logs it at debug level.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// This machine's network: its IPv4 address on the first interface that is up (not the loopback).
    /// </summary>
    public class NetworkService
    {
        private readonly ILogService _logService;

        public NetworkService(ILogService logService)
        {
            _logService = logService;
        }

        public string GetLocalIP()
        {
            // Addresses of all up, non-loopback interfaces are flattened in the order the system
            // lists them, and the first IPv4 one wins, so IPv6 addresses are skipped. When none is
            // found the result is null and the log line ends with no address.
            var address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
            _logService?.Debug<NetworkService>($"Local IP {address}");
            return address;
        }
    }
}
