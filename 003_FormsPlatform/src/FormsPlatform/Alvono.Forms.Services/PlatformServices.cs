using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Alvono.Forms.Services
{
    /// <summary>The network this device is on, through Xamarin.Essentials.</summary>
    public class ConnectivityService : IConnectivity
    {
        public ConnectivityService()
        {
            Connectivity.ConnectivityChanged += (sender, e) => ConnectivityChanged?.Invoke(this, IsConnected);
        }

        public event EventHandler<bool> ConnectivityChanged;

        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public bool CheckConnection(bool onlyWifi)
            => IsConnected && (!onlyWifi || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi));
    }

    /// <summary>The device's battery, through Xamarin.Essentials.</summary>
    public class BatteryService : IBattery
    {
        public double ChargeLevel => Battery.ChargeLevel;
        public bool IsCharging => Battery.State == BatteryState.Charging;
        /// <summary>The charge left, in percent.</summary>
        public double BatteryCapacity => Battery.ChargeLevel * 100;
    }

    /// <summary>The device's local settings, through Xamarin.Essentials' Preferences; typed values other than text as JSON.</summary>
    public class LocalPreferencesService : ILocalPreferences
    {
        public string Get(string key) => Preferences.Get(key, null);

        public void Set(string key, string value, string sharedName = null) => Preferences.Set(key, value, sharedName);

        public T Get<T>(string key)
        {
            var value = Get(key);
            return value == null ? default : value is T text ? text : JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>Set(key, "text") lands here too: a string is kept as it is.</summary>
        public void Set<T>(string key, T value) => Set(key, value as string ?? JsonConvert.SerializeObject(value), null);
    }

    /// <summary>Secrets of the device, through Xamarin.Essentials' SecureStorage.</summary>
    public class SecureStorageService : ISecureStorage
    {
        public Task<string> GetAsync(string key) => SecureStorage.GetAsync(key);

        public Task SetAsync(string key, string value) => SecureStorage.SetAsync(key, value);
    }
}
