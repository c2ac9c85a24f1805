// Stand-in for Xamarin.Essentials on a desktop machine, written from the project's callers:
// Permissions are granted; SecureStorage keeps its values in a file under the app-data folder; Connectivity reports
// the network access this machine has; DeviceInfo gives the machine's model; Geolocation knows no location;
// Launcher prints the address it is asked to open.
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();
    }

    /// <summary>Values by key in securestorage.json under the app-data folder of the running program (not encrypted).</summary>
    public static class SecureStorage
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app", "securestorage.json");

        static Dictionary<string, string> Load()
            => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static Task<string> GetAsync(string key)
        {
            lock (Gate) return Task.FromResult(Load().TryGetValue(key, out var v) ? v : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value ?? throw new ArgumentNullException(nameof(value));
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                if (!values.Remove(key)) return false;
                Save(values);
                return true;
            }
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>Internet when a network interface other than loopback is up with a gateway; else Local (this machine).</summary>
    public static class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> _changed;
        static NetworkAccess _last;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                        && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().GatewayAddresses.Count > 0)
                        ? NetworkAccess.Internet : NetworkAccess.Local;
                }
                catch (NetworkInformationException) { return NetworkAccess.Unknown; }
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (_changed == null) { _last = NetworkAccess; NetworkChange.NetworkAddressChanged += OnAddressChanged; }
                _changed += value;
            }
            remove
            {
                _changed -= value;
                if (_changed == null) NetworkChange.NetworkAddressChanged -= OnAddressChanged;
            }
        }

        static void OnAddressChanged(object sender, EventArgs e)
        {
            var now = NetworkAccess;
            if (now == _last) return;
            _last = now;
            _changed?.Invoke(null, new ConnectivityChangedEventArgs(now));
        }
    }

    public static class DeviceInfo
    {
        /// <summary>The machine's product name as its firmware gives it, else the machine name.</summary>
        public static string Model
        {
            get
            {
                const string dmi = "/sys/devices/virtual/dmi/id/product_name";
                try { if (File.Exists(dmi)) return File.ReadAllText(dmi).Trim(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                return Environment.MachineName;
            }
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>This machine has no positioning device: no location is known.</summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[open] {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }
}
