// Stand-in for Windows.Devices: the devices attached to this machine are the stand-in devices listed below (a receipt
// printer, a HID POS barcode scanner, a cash drawer, a USB serial device). The scanner reports the codes typed on the text
// host as "scan <code>"; the cash drawer opens when asked (it prints so) and is shut again by hand two seconds later; the
// serial device is the serial port that the SERIAL_PORT setting (environment) names, /dev/ttyS0 by default.
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformation
    {
        internal static readonly DeviceInformation[] All =
        {
            new DeviceInformation("USB#VID_04B8&PID_0E28#EPSON", "EPSON TM-T20III Receipt", "Printer"),
            new DeviceInformation("HID#VID_0C2E&PID_0B61#SCANNER", "HID POS Barcode Scanner", "BarcodeScanner"),
            new DeviceInformation("POS#CASHDRAWER#1", "Cash Drawer", "CashDrawer"),
            new DeviceInformation("USB#VID_0403&PID_6001#SERIAL", "USB Serial Device", "Serial"),
        };

        DeviceInformation(string id, string name, string kind) { Id = id; Name = name; Kind = kind; }

        public string Id { get; }
        public string Name { get; }
        internal string Kind { get; }

        internal static IEnumerable<DeviceInformation> Select(string selector) => All.Where(d => selector == null || d.Kind == selector);

        public static Task<IReadOnlyList<DeviceInformation>> FindAllAsync(string selector = null)
            => Task.FromResult<IReadOnlyList<DeviceInformation>>(Select(selector).ToList());

        public static DeviceWatcher CreateWatcher(string selector = null) => new DeviceWatcher(selector);
    }

    public sealed class DeviceInformationUpdate
    {
        public string Id { get; internal set; }
        public IReadOnlyDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }

    /// <summary>On Start, reports each device that is attached (on the thread pool), then that the enumeration is complete.</summary>
    public sealed class DeviceWatcher
    {
        readonly string _selector;
        volatile bool _stopped;
        internal DeviceWatcher(string selector) { _selector = selector; }

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        /// <summary>The stand-in devices stay attached.</summary>
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed { add { } remove { } }
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;

        public void Start() => Task.Run(() =>
        {
            foreach (var device in DeviceInformation.Select(_selector))
                if (!_stopped) Added?.Invoke(this, device);
            if (!_stopped) EnumerationCompleted?.Invoke(this, null);
        });

        /// <summary>
        /// Stop only sets a flag that is checked before each report, so a report already under way
        /// still reaches its handler; this stub has no Stopped event, which Windows' DeviceWatcher
        /// raises.
        /// </summary>
        public void Stop() => _stopped = true;
    }
}

namespace Windows.Devices.PointOfService
{
    using Windows.Devices.Enumeration;

    [Flags]
    public enum PosConnectionTypes : uint { Local = 1, IP = 2, Bluetooth = 4, All = 0xFFFFFFFF }

    public sealed class BarcodeScanner
    {
        BarcodeScanner(string id) { DeviceId = id; }
        public string DeviceId { get; }

        public static string GetDeviceSelector(PosConnectionTypes connectionTypes) => "BarcodeScanner";

        public static Task<BarcodeScanner> FromIdAsync(string deviceId)
            => Task.FromResult(DeviceInformation.Select("BarcodeScanner").Any(d => d.Id == deviceId) ? new BarcodeScanner(deviceId) : null);

        public Task<ClaimedBarcodeScanner> ClaimScannerAsync() => Task.FromResult(new ClaimedBarcodeScanner());
    }

    public sealed class BarcodeScannerReport
    {
        public IBuffer ScanData { get; internal set; }
        public IBuffer ScanDataLabel { get; internal set; }
    }

    public sealed class BarcodeScannerDataReceivedEventArgs
    {
        public BarcodeScannerReport Report { get; internal set; }
    }

    public sealed class ClaimedBarcodeScannerClosedEventArgs { }

    /// <summary>Once enabled, raises DataReceived for each code typed on the text host (scan &lt;code&gt;).</summary>
    public sealed class ClaimedBarcodeScanner : IDisposable
    {
        public bool IsDisabledOnDataReceived { get; set; }
        public bool IsDecodeDataEnabled { get; set; }
        public bool IsEnabled { get; private set; }

        public event TypedEventHandler<ClaimedBarcodeScanner, BarcodeScannerDataReceivedEventArgs> DataReceived;
        public event TypedEventHandler<ClaimedBarcodeScanner, ClaimedBarcodeScannerClosedEventArgs> Closed;

        public Task EnableAsync()
        {
            if (!IsEnabled) Xamarin.Forms.TextHost.Scanned += OnScanned;
            IsEnabled = true;
            return Task.CompletedTask;
        }

        void OnScanned(string code)
        {
            if (!IsEnabled) return;
            if (IsDisabledOnDataReceived) IsEnabled = false;
            var data = new Storage.Streams.Buffer(global::System.Text.Encoding.UTF8.GetBytes(code));
            DataReceived?.Invoke(this, new BarcodeScannerDataReceivedEventArgs { Report = new BarcodeScannerReport { ScanData = data, ScanDataLabel = IsDecodeDataEnabled ? data : null } });
        }

        public void Dispose()
        {
            Xamarin.Forms.TextHost.Scanned -= OnScanned;
            IsEnabled = false;
            Closed?.Invoke(this, new ClaimedBarcodeScannerClosedEventArgs());
        }
    }

    public sealed class CashDrawer
    {
        static readonly HashSet<string> Opened = new HashSet<string>();
        internal static IEnumerable<DeviceInformation> Devices => DeviceInformation.Select("CashDrawer");

        CashDrawer(string id) { DeviceId = id; }
        public string DeviceId { get; }

        /// <summary>
        /// As with the scanner, the connection types are ignored and the selector is the kind name,
        /// not an AQS string as Windows gives.
        /// </summary>
        public static string GetDeviceSelector(PosConnectionTypes connectionTypes) => "CashDrawer";

        public static Task<CashDrawer> FromIdAsync(string deviceId) => Task.FromResult(Devices.Any(d => d.Id == deviceId) ? new CashDrawer(deviceId) : null);

        public Task<ClaimedCashDrawer> ClaimDrawerAsync() => Task.FromResult(new ClaimedCashDrawer(DeviceId));

        internal static bool IsOpen(string id) { lock (Opened) return Opened.Contains(id); }

        /// <summary>Opens the drawer unless it is open; a person shuts it two seconds later.</summary>
        internal static bool Open(string id)
        {
            lock (Opened) if (!Opened.Add(id)) return false;
            Console.WriteLine($"[drawer] {Devices.First(d => d.Id == id).Name} opened");
            Task.Delay(2000).ContinueWith(_ => { lock (Opened) Opened.Remove(id); });
            return true;
        }
    }

    public sealed class ClaimedCashDrawer
    {
        readonly string _id;
        internal ClaimedCashDrawer(string id) { _id = id; }

        public bool IsEnabled { get; private set; }
        public bool IsDrawerOpen => CashDrawer.IsOpen(_id);

        public Task<bool> EnableAsync() { IsEnabled = true; return Task.FromResult(true); }

        public Task<bool> OpenDrawerAsync() => Task.FromResult(IsEnabled && CashDrawer.Open(_id));
    }
}

namespace Windows.Devices.SerialCommunication
{
    using Windows.Devices.Enumeration;

    public sealed class SerialDevice : IDisposable
    {
        public string PortName { get; private set; }

        /// <summary>
        /// Dispose does nothing here, whereas Windows' SerialDevice closes its port on Dispose.
        /// </summary>
        public void Dispose() { }

        public static string GetDeviceSelector() => "Serial";

        public static Task<SerialDevice> FromIdAsync(string deviceId)
            => Task.FromResult(DeviceInformation.Select("Serial").Any(d => d.Id == deviceId)
                ? new SerialDevice { PortName = Environment.GetEnvironmentVariable("SERIAL_PORT") ?? "/dev/ttyS0" } : null);
    }
}
