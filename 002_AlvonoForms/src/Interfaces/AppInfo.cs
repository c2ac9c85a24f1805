/*
 * Read-only facts about the installed app and the device it runs on.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IAppInfo
    {
        string GetVersion();
        int GetBuild();
        string GetDeviceId();
        string PackageName { get; }
        string Model { get; }
        string OperatingSystem { get; }
        string Vendor { get; }
    }
}
