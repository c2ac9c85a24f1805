/*
 * Supplies the app's package identity, device model, operating system, manufacturer, version
 * string, numeric build and a device id on UWP. Version, build and device id are computed on first
 * request and cached in fields. The three device properties create a new
 * EasClientDeviceInformation on every read.
 */
using System;
using Alvono.Forms.Interfaces;
using Windows.ApplicationModel;

namespace Alvono.Forms.UWP
{
    public class AppInfo : IAppInfo
    {
        string _version;
        string _deviceId;
        int? _build;

        public string PackageName
            => Package.Current.Id.FamilyName;

        public string Model => new Windows.Security.ExchangeActiveSyncProvisioning.EasClientDeviceInformation().SystemProductName;
        public string OperatingSystem => new Windows.Security.ExchangeActiveSyncProvisioning.EasClientDeviceInformation().OperatingSystem;
        public string Vendor => new Windows.Security.ExchangeActiveSyncProvisioning.EasClientDeviceInformation().SystemManufacturer;

        public string GetVersion()
        {
            if (_version == null)
            {
                var v = Package.Current.Id.Version;
                _version = $"{v.Major}.{v.Minor}.{v.Build}.{v.Revision}";
            }
            return _version;
        }

        public int GetBuild()
        {
            if (!_build.HasValue)
            {
                var v = Package.Current.Id.Version;
                // Revision is ignored; for version 1.2.3.x this gives 1*100 + 2*10 + 3 = 123.
                _build = v.Major * 100 + v.Minor * 10 + v.Build;
            }
            return _build.Value;
        }

        public string GetDeviceId()
        {
            if (_deviceId == null)
            {
                // The machine name serves as the device id.
                _deviceId = System.Environment.MachineName;
            }
            return _deviceId;
        }
    }
}
