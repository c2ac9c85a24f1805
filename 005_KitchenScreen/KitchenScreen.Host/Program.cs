// The kitchen screen's platform head, as a console program: registers the platform services that 005 takes from
// DependencyService (003's UWP classes, on the Windows stand-in) and runs the app on the Xamarin.Forms stand-in's text host.
using Alvono.Forms.Interfaces;
using Alvono.Forms.UWP;
using GallaVel.UWP.DependencyServices;
using Lantetec.Domain.Interfaces;
using Xamarin.Forms;

namespace KitchenScreen.Host
{
    public static class Program
    {
        public static void Main()
        {
            RegisterPlatformServices();
            TextHost.Run(() => new App());
        }

        public static void RegisterPlatformServices()
        {
            DependencyService.Register<IAppInfo, AppInfo>();
            DependencyService.Register<IStorageService, UwpStorageService>();
            DependencyService.Register<IActivationService, UwpActivationService>();
        }
    }
}
