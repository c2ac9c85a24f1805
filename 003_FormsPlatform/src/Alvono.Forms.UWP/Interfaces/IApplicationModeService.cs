namespace Lantetec.Domain.Interfaces
{
    /// <summary>How the app's window runs: in a window, or full screen as a kiosk that cannot be closed.</summary>
    public interface IApplicationModeService
    {
        void HideCursor();
        void SetWindowMode(bool runInWindow);
    }
}
