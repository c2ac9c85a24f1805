/*
 * Supplies the self-checkout app name and log token to the shared base logger, resolving the
 * app-info and storage services it needs from the Xamarin.Forms DependencyService.
 */
using Alvono.Forms.Extensions;
using Lantetec.Domain.Services;
using Xamarin.Forms;

namespace Lantetec.SelfCheckout.Services
{
    public class LogService : BaseLogService
    {
        public LogService() : base(DependencyService.Resolve<Alvono.Forms.Interfaces.IAppInfo>(),
            DependencyService.Resolve<Alvono.Forms.Interfaces.IStorageService>())
        {
        }

        protected override string AppName => "SelfCheckout";

        protected override string LogToken => "<LOG_TOKEN>";
    }
}
