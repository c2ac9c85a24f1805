// Stand-in for Xamarin.Essentials on a desktop machine, written from the project's callers:
// Permissions are granted; SecureStorage and Preferences keep their values in files under the app-data folder;
// Connectivity reports the network access and interfaces this machine has; Battery reads the kernel's battery;
// DeviceInfo gives the machine's model; Geolocation knows no location; Launcher prints the address it is asked to open.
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

    /// <summary>Values by key in a JSON file under the app-data folder of the running program.</summary>
    sealed class ValueFile
    {
        readonly string _name;
        public ValueFile(string name) { _name = name; }
        /// <summary>Under the app-data folder of the moment (a test points it elsewhere for each device it starts).</summary>
        string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app", _name + ".json");

        Dictionary<string, string> Load()
            => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public string Get(string key) { lock (this) return Load().TryGetValue(key, out var v) ? v : null; }

        public bool Set(string key, string value)
        {
            lock (this)
            {
                var values = Load();
                var changed = value != null || values.Remove(key);
                if (value != null) values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return changed;
            }
        }
    }

    /// <summary>Values by key in securestorage.json under the app-data folder of the running program (not encrypted).</summary>
    public static class SecureStorage
    {
        static readonly ValueFile Values = new ValueFile("securestorage");

        public static Task<string> GetAsync(string key) => Task.FromResult(Values.Get(key));

        public static Task SetAsync(string key, string value)
        {
            Values.Set(key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Values.Get(key) != null && Values.Set(key, null);
    }

    /// <summary>Values by key in preferences.json (or preferences.&lt;shared name&gt;.json) under the app-data folder.</summary>
    public static class Preferences
    {
        static ValueFile File(string sharedName) => new ValueFile(sharedName == null ? "preferences" : "preferences." + sharedName);

        public static string Get(string key, string defaultValue, string sharedName = null) => File(sharedName).Get(key) ?? defaultValue;

        public static void Set(string key, string value, string sharedName = null) => File(sharedName).Set(key, value);
    }

    public enum BatteryState { Unknown, Charging, Discharging, Full, NotCharging, NotPresent }

    /// <summary>The first battery the kernel reports (/sys/class/power_supply); a machine without one is NotPresent and full.</summary>
    public static class Battery
    {
        static string Read(string name)
        {
            var battery = Directory.Exists("/sys/class/power_supply") ? Directory.GetDirectories("/sys/class/power_supply", "BAT*").FirstOrDefault() : null;
            try { return battery == null ? null : System.IO.File.ReadAllText(Path.Combine(battery, name)).Trim(); } catch (IOException) { return null; }
        }

        public static double ChargeLevel => double.TryParse(Read("capacity"), out var percent) ? percent / 100 : 1.0;

        public static BatteryState State => Read("status") switch
        {
            null => BatteryState.NotPresent, "Charging" => BatteryState.Charging, "Discharging" => BatteryState.Discharging,
            "Full" => BatteryState.Full, "Not charging" => BatteryState.NotCharging, _ => BatteryState.Unknown
        };
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum ConnectionProfile { Unknown, Bluetooth, Cellular, Ethernet, WiFi }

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

        /// <summary>The kinds of the network interfaces that are up (loopback aside).</summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet).Distinct().ToList();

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
