using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// An IStartupService whose request does nothing, for platforms without startup registration.
    /// </summary>
    public class FakeStartupService : IStartupService
    {
        public void RequestAddToStartup()
        {
            //nothing to do
            //use when CrossPlatformCreation doesn't support this like UWP
        }
    }
}
