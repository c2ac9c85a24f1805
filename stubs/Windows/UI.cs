// Stand-in for the Windows UI, security and system APIs that 003 calls: one window (there is no screen) whose full-screen
// mode, title bar and cursor are recorded; a close request (RequestClose, as the window's close button would make) asks the
// app and closes unless it is handled; a writeable bitmap holding BGRA pixels; CryptographicBuffer; MemoryManager;
// the device information of this machine.
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.UI.Core
{
    public sealed class CoreCursor { }

    public sealed class CoreWindow
    {
        public CoreCursor PointerCursor { get; set; } = new CoreCursor();
    }

    public sealed class WindowSizeChangedEventArgs { }
}

namespace Windows.UI.Xaml
{
    public class UIElement { }

    public delegate void WindowSizeChangedEventHandler(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e);

    public sealed class Window
    {
        public static Window Current { get; } = new Window();

        public Windows.UI.Core.CoreWindow CoreWindow { get; } = new Windows.UI.Core.CoreWindow();
        public UIElement TitleBar { get; private set; }
        public event WindowSizeChangedEventHandler SizeChanged;

        public void SetTitleBar(UIElement value) => TitleBar = value;

        /// <summary>The window takes a new size (a person resized it).</summary>
        public void Resize()
        {
            ViewManagement.ApplicationView.GetForCurrentView().IsFullScreenMode = false;
            SizeChanged?.Invoke(this, new Windows.UI.Core.WindowSizeChangedEventArgs());
        }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class WriteableBitmap
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; PixelBuffer = new Storage.Streams.Buffer(new byte[pixelWidth * pixelHeight * 4]); }
        public int PixelWidth { get; }
        public int PixelHeight { get; }
        /// <summary>BGRA, premultiplied, row by row.</summary>
        public IBuffer PixelBuffer { get; }
        public byte[] Pixels => ((Storage.Streams.Buffer)PixelBuffer).Bytes;
    }
}

namespace Windows.UI.ViewManagement
{
    public sealed class ApplicationView
    {
        static readonly ApplicationView View = new ApplicationView();
        public static ApplicationView GetForCurrentView() => View;

        public bool IsFullScreenMode { get; internal set; }

        public bool TryEnterFullScreenMode() => IsFullScreenMode = true;
    }
}

namespace Windows.UI.Core.Preview
{
    public sealed class SystemNavigationCloseRequestedPreviewEventArgs
    {
        readonly List<Deferral> _deferrals = new List<Deferral>();
        public bool Handled { get; set; }
        public Deferral GetDeferral() { var d = new Deferral(); _deferrals.Add(d); return d; }
        internal bool AllCompleted => _deferrals.All(d => d.Completed);
    }

    public sealed class SystemNavigationManagerPreview
    {
        static readonly SystemNavigationManagerPreview View = new SystemNavigationManagerPreview();
        public static SystemNavigationManagerPreview GetForCurrentView() => View;

        public event EventHandler<SystemNavigationCloseRequestedPreviewEventArgs> CloseRequested;

        /// <summary>Close requests made so far and whether each closed the app.</summary>
        public List<bool> Requests { get; } = new List<bool>();

        /// <summary>The window's close button: the app is asked, and closes unless it handled the request.</summary>
        public bool RequestClose()
        {
            var args = new SystemNavigationCloseRequestedPreviewEventArgs();
            CloseRequested?.Invoke(this, args);
            var closes = !(args.Handled && args.AllCompleted);
            Requests.Add(closes);
            return closes;
        }
    }
}

namespace Windows.Security.Cryptography
{
    public enum BinaryStringEncoding { Utf8, Utf16LE, Utf16BE }

    public static class CryptographicBuffer
    {
        public static string ConvertBinaryToString(BinaryStringEncoding encoding, IBuffer buffer)
        {
            var bytes = ((Storage.Streams.Buffer)buffer).Bytes;
            return encoding switch
            {
                BinaryStringEncoding.Utf8 => global::System.Text.Encoding.UTF8.GetString(bytes),
                BinaryStringEncoding.Utf16LE => global::System.Text.Encoding.Unicode.GetString(bytes),
                _ => global::System.Text.Encoding.BigEndianUnicode.GetString(bytes)
            };
        }
    }
}

namespace Windows.System
{
    public static class MemoryManager
    {
        /// <summary>The bytes this process holds in memory.</summary>
        public static ulong AppMemoryUsage => (ulong)global::System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64;
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    /// <summary>This machine as its firmware names it (else its machine name), and its operating system.</summary>
    public sealed class EasClientDeviceInformation
    {
        static string Dmi(string name)
        {
            try { return global::System.IO.File.ReadAllText("/sys/devices/virtual/dmi/id/" + name).Trim(); }
            catch (global::System.Exception e) when (e is global::System.IO.IOException || e is global::System.UnauthorizedAccessException) { return null; }
        }

        public string SystemProductName { get; } = Dmi("product_name") ?? global::System.Environment.MachineName;
        public string SystemManufacturer { get; } = Dmi("sys_vendor") ?? "";
        public string OperatingSystem { get; } = global::System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }
}
