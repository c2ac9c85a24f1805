// The self-checkout's platform head, as a console program: registers the platform services that 008's DependencyBuilder
// takes from DependencyService (003's UWP classes, on the Windows stand-in), hands the barcode scanner's reads to the page on
// screen, and runs the kiosk on the Xamarin.Forms stand-in's text host.
using Alvono.Forms.Interfaces;
using Alvono.Forms.Services;
using Alvono.Forms.UWP;
using GallaVel.UWP.DependencyServices;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Xamarin.Forms;

namespace Lantetec.SelfCheckout.Host
{
    public static class Program
    {
        public static void Main()
        {
            RegisterPlatformServices();
            TextHost.Run(() => StartScanner(new App()));
        }

        public static void RegisterPlatformServices()
        {
            DependencyService.Register<IPrintService, PrintServiceToFile>();
            DependencyService.Register<IDeviceDiagnostics, UwpDiagnosticsService>();
            DependencyService.Register<ISecureStorage, SecureStorageService>();
            DependencyService.Register<IDeviceInfo, DeviceInfoService>();
            DependencyService.Register<ILocalPreferences, LocalPreferencesService>();
            DependencyService.Register<IActivationService, UwpActivationService>();
            DependencyService.Register<IAppInfo, AppInfo>();
            DependencyService.Register<IUsbService, UwpUsbService>();
            DependencyService.Register<IPrintConverter, UWPPrintConverter>();
            DependencyService.Register<IFileStorage, FileStorage>();
            DependencyService.Register<ICashDrawerService, CashDrawerService>();
            DependencyService.Register<IStorageService, UwpStorageService>();
            DependencyService.Register<IConnectivity, ConnectivityService>();
            DependencyService.Register<IPinPadFactory, UWPPinPadFactory>();
        }

        /// <summary>The kiosk reads barcodes from the scanner attached to the machine: each read goes to the page on screen.</summary>
        public static App StartScanner(App app)
        {
            var scanner = new BarcodeScannerService(DependencyBuilder.Current.Resolve<ILogService>());
            var messages = DependencyBuilder.Current.Resolve<IAppMessageService>();
            scanner.Scanned += (sender, code) => Device.BeginInvokeOnMainThread(() => messages.Publish(AppEvent.BarcodeScanned, code));
            scanner.Subscribe();
            return app;
        }
    }
}
