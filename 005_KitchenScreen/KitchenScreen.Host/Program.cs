// The kitchen screen's platform head, as a console program: registers the platform services that 005 takes from
// DependencyService (003, their UWP home, is not built) and runs the app on the Xamarin.Forms stand-in's text host.
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Xamarin.Forms;

namespace KitchenScreen.Host
{
    public static class Program
    {
        public static void Main()
        {
            DependencyService.Register<IAppInfo, AppInfo>();
            DependencyService.Register<IStorageService, StorageService>();
            DependencyService.Register<IActivationService, ActivationService>();
            TextHost.Run(() => new App());
        }
    }

    /// <summary>This program's version and this machine.</summary>
    public class AppInfo : IAppInfo
    {
        public string PackageName => "KitchenScreen";
        public string Model => Environment.MachineName;
        public string OperatingSystem => Environment.OSVersion.VersionString;
        public string Vendor => "Lantetec";
        public string GetVersion() => typeof(App).Assembly.GetName().Version.ToString();
        public int GetBuild() => typeof(App).Assembly.GetName().Version.Build;
        public string GetDeviceId() => Environment.MachineName;
    }

    /// <summary>Files under the app-data folder of this user.</summary>
    public class StorageService : IStorageService
    {
        public string MyDocumentsPath => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "KitchenScreen")).FullName;
        public string PosTicketRecordsDatabasePath => GetMyDocumentsPath("records");
        public string LogDirectory => Directory.CreateDirectory(GetMyDocumentsPath("Logs")).FullName;
        public string GetMyDocumentsPath(string fileName) => Path.Combine(MyDocumentsPath, fileName);
        public Task<ulong> GetFreeSpace() => Task.FromResult((ulong)new DriveInfo(MyDocumentsPath).AvailableFreeSpace);
        public byte[] GetImageFromAsset(string imageName, string countryISOCode) => null;
    }

    /// <summary>No registration handed in by the platform: the device is activated with a code on the register page (as 003's UwpActivationService).</summary>
    public class ActivationService : IActivationService
    {
        public RegisterDeviceResult GetRegistration() => null;
    }
}
