/*
 * Exercises the Windows platform services the way the apps call them: receipt rendering and
 * ESC/POS output, print to file, the cash drawer, scanning, kiosk mode, the journal and companion
 * apps, auto-update over HTTP, storage and device data, and the pin-pad factory. A static
 * constructor points app data, the printer folder and the serial port at one temporary folder,
 * shared by every test. The interfaces the services need are DispatchProxy fakes, each answering
 * through a lambda.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.Tests;
using GallaVel.UWP.DependencyServices;
using Lantetec.Domain.Interfaces;
using SkiaSharp;
using Windows.ApplicationModel;
using Windows.ApplicationModel.AppService;
using Windows.UI.Core.Preview;
using Windows.UI.ViewManagement;
using Xamarin.Forms;
using Xunit;

namespace Alvono.Forms.UWP.Tests
{
    /// <summary>003's platform services as the apps get them, on the Windows stand-in, with the app-data folder, the printer
    /// folder and the serial port set for the test.</summary>
    public class PlatformServicesTests
    {
        /// <summary>
        /// Static field initialisers run before the static constructor body, so this folder exists
        /// when the environment variables are set.
        /// </summary>
        static readonly string Data = Directory.CreateTempSubdirectory("uwp").FullName;
        /// <summary>
        /// The ESC/POS services write here for the chosen printer. The file name without its
        /// extension is the printer name that the resolver offers.
        /// </summary>
        static readonly string PrinterFile = Path.Combine(Data, "printers", "EPSON TM-T20III Receipt.prn");

        static PlatformServicesTests()
        {
            // The later assertions show that the services read these values. App data lands under
            // Data/Packages, printers are listed from the printers folder, and the serial port
            // comes back as the only USB device.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            Environment.SetEnvironmentVariable("ESC_POS_PRINTER_FOLDER", Path.Combine(Data, "printers"));
            Environment.SetEnvironmentVariable("SERIAL_PORT", "/dev/ttyUSB7");
        }

        readonly TestLog _log = new TestLog();

        static readonly List<PrintLineBase> Receipt = new List<PrintLineBase>
        {
            PrintLineText.CreateCenter("Lantetec BV"), new PrintLineBitmap { Text = "T-000012", BarcodeType = "QRCode" }, PrintLineText.CreateLeft("Total 5.00")
        };

        /// <summary>
        /// Returns the first offset at which part occurs in bytes, or -1 if it never does. The
        /// range holds every start that leaves room for the whole part, so 10 bytes and a 5-byte
        /// part give starts 0 to 5.
        /// </summary>
        static int IndexOf(byte[] bytes, params byte[] part)
            => Enumerable.Range(0, bytes.Length - part.Length + 1).FirstOrDefault(i => bytes.AsSpan(i, part.Length).SequenceEqual(part), -1);

        [Fact]
        public async Task A_receipt_image_prints_as_ESC_POS_raster_through_EscPrintService_on_the_chosen_printer_and_through_EpsonPrintService()
        {
            var png = new UWPPrintConverter().ConvertToImage(Receipt, 80, 22);
            using var image = SKBitmap.Decode(png);
            Assert.Equal(512, image.Width);     // 80 mm at 64 units a centimetre
            Assert.True(image.Height > 200, "the QR code (200 high) and the text are drawn");

            var resolver = new UWPPrinterResolver();
            Assert.Null(resolver.GetPrinterName());
            var offered = new List<string>();
            // The dialog fake gets the offered names as its first argument. It keeps them and
            // answers with the first, as if the user had picked it.
            var dialogs = Fake<IDialogService>((m, a) => { offered.AddRange((List<string>)a[0]); return Task.FromResult(new DialogResult<string> { Success = true, Value = offered[0] }); });
            // The resolver pulls its services from this builder. The localizer fake echoes its
            // first argument, which is why the no-printer entry is offered as its raw key.
            await resolver.ChoosePrinterAsync(new TestBuilder(_log, dialogs, Fake<ILocalizer>((m, a) => a[0]), Fake<IBusyService>((m, a) => Task.CompletedTask), Fake<IGlobalState>((m, a) => null)));
            Assert.Equal(new[] { "EPSON TM-T20III Receipt", "NoPrinter" }, offered);
            Assert.Equal("EPSON TM-T20III Receipt", resolver.GetPrinterName());
            var esc = new EscPrintService();
            esc.SetLogger(_log);
            esc.Print(png);
            // The header values come from the image. A width of 512 dots is 64 bytes a row, and
            // the height is split into a low and a high byte, so a height of 300 gives 44 and 1.
            var bytes = File.ReadAllBytes(PrinterFile);
            // condensed; centred; GS v 0 of 64 bytes a row and the image's height; its dark dots; 5 line feeds and a full cut
            Assert.Equal(new byte[] { 0x1B, 0x21, 0x01, 0x1B, 0x61, 0x01, 0x1D, 0x76, 0x30, 0x00, 64, 0, (byte)image.Height, (byte)(image.Height >> 8) }, bytes.Take(14));
            // The expected length is 14 header bytes, then one 64-byte row for each pixel row,
            // then 5 line feeds and the 3-byte cut.
            Assert.Equal(14 + 64 * image.Height + 8, bytes.Length);
            // A byte of 0xFF is eight dark dots in a row, which shows the raster is not blank.
            Assert.Contains(bytes.Skip(14).Take(64 * image.Height), b => b == 0xFF);
            Assert.Equal(new byte[] { 10, 10, 10, 10, 10, 0x1D, 0x56, 0x00 }, bytes.TakeLast(8));

            // The file is removed first so that the bytes read back belong to the second print
            // only.
            File.Delete(PrinterFile);
            new EpsonPrintService().Print(png);
            bytes = File.ReadAllBytes(PrinterFile);
            Assert.Equal(new byte[] { 0x1B, 0x21, 0x01, 0x1B, 0x40 }, bytes.Take(5));
            // The width follows ESC * 33 as a low byte, then a high byte: 0x40 plus 2 times 256 is
            // 576.
            Assert.True(IndexOf(bytes, 0x1B, 0x2A, 33, 0x40, 0x02) > 0, "ESC * 24-dot double density, 576 dots a row");
        }

        [Fact]
        public async Task PrintServiceToFile_writes_the_lines_as_text_and_an_image_as_png()
        {
            var print = new PrintServiceToFile();
            print.PrintLines(Receipt);
            // The lines go to a text file in the local folder, named Print_ with today's date as
            // yyMMdd. Text lines appear between bars, and a barcode appears as its data.
            var text = File.ReadAllText(Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "Print_" + DateTime.Now.ToString("yyMMdd") + ".txt"));
            Assert.Contains("|Lantetec BV|", text);
            Assert.Contains("Barcode: data=T-000012", text);
            // PrintAsync writes the given bytes unchanged and returns the path it wrote to.
            var path = await print.PrintAsync(new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(path));
        }

        [Fact]
        public async Task The_cash_drawer_opens_through_the_platform_service_and_not_while_it_is_open()
        {
            // The connection targets the platform service inside the current package, and it must
            // open before the service can use it.
            var connection = new AppServiceConnection { AppServiceName = "com.alvono.platformservice", PackageFamilyName = Package.Current.Id.FamilyName };
            Assert.Equal(AppServiceConnectionStatus.Success, await connection.OpenAsync());
            var platform = UwpWindowsPlatformService.Current;
            platform.SetLogger(_log);
            await platform.SetConnection(connection);
            Assert.Equal(new[] { "Cash Drawer" }, await platform.GetDrawerNamesAsync());
            // The first open succeeds. A second open while the drawer is still open returns false,
            // and so does any name that is not listed.
            Assert.True(await platform.OpenDrawerAsync("Cash Drawer"));
            Assert.False(await platform.OpenDrawerAsync("Cash Drawer"));
            Assert.False(await platform.OpenDrawerAsync("Till 2"));
        }

        [Fact]
        public void A_code_scanned_on_the_text_host_reaches_the_scanner_subscribers()
        {
            var scanner = new BarcodeScannerService(_log);
            var codes = new List<string>();
            scanner.Scanned += (sender, code) => codes.Add(code);
            scanner.Subscribe();
            // The test polls every 50 ms, for at most 5 seconds, until a logged line mentions HID
            // POS. It then waits 200 ms more before any input is fed.
            for (var waited = 0; waited < 5000 && !_log.Lines.Any(l => l.Contains("HID POS")); waited += 50) Thread.Sleep(50);
            Thread.Sleep(200);
            var (stdin, stdout, context) = (Console.In, Console.Out, SynchronizationContext.Current);
            // The text host reads its commands from the console. The scan command has spaces
            // around the code, yet the subscriber gets it trimmed, and quit ends Run.
            Console.SetIn(new StringReader("scan  8710000000001 \nquit\n"));
            Console.SetOut(new StringWriter());
            // The console and the synchronization context are restored in finally, so a failing
            // host leaves neither one changed for other tests.
            try { TextHost.Run(() => new Application()); }
            finally { Console.SetIn(stdin); Console.SetOut(stdout); SynchronizationContext.SetSynchronizationContext(context); }
            Assert.Equal(new[] { "8710000000001" }, codes);
        }

        [Fact]
        public void Kiosk_mode_runs_full_screen_without_cursor_and_refuses_to_close()
        {
            var closer = SystemNavigationManagerPreview.GetForCurrentView();
            Assert.True(closer.RequestClose());
            var mode = new UwpApplicationModeService();
            // Leaving window mode makes the view full screen. After HideCursor the pointer cursor
            // is null, and close requests are refused from then on.
            mode.SetWindowMode(false);
            mode.HideCursor();
            Assert.True(ApplicationView.GetForCurrentView().IsFullScreenMode);
            Assert.Null(Windows.UI.Xaml.Window.Current.CoreWindow.PointerCursor);
            Assert.False(closer.RequestClose());
            Windows.UI.Xaml.Window.Current.Resize();
            Assert.True(ApplicationView.GetForCurrentView().IsFullScreenMode);
        }

        [Fact]
        public async Task The_journal_app_reprints_refunds_and_lists_local_transactions_and_companion_apps_open_when_installed()
        {
            var handler = new ApplicationHandler();
            // The journal app counts as installed only once its package folder exists under
            // Data/Packages.
            Assert.False(await handler.OpenJournalAsync());
            Directory.CreateDirectory(Path.Combine(Data, "Packages", "34cf6c5c-71cd-4a8c-9a86-4cfa646f185c_qpahm5kwnn44t"));
            Assert.True(await handler.OpenJournalAsync());

            Directory.CreateDirectory(Path.Combine(Data, "Packages", "AlvonoPOS_8m94gjk8q2hvt"));
            var journal = new UWPJournalManager();
            var ticket = new PosTicket { TicketNumber = 42 };
            Assert.True(await journal.ReprintTransactionAsync(ticket));
            // Ticket 43 is refunded with a creation time two days back. The list for today holds
            // only ticket 42, with the Guid that it was reprinted with.
            Assert.True(await journal.RefundTransactionAsync(new PosTicket { TicketNumber = 43, Created = DateTime.Now.AddDays(-2) }));
            var today = (await journal.GetCurrentPosTransactionAsync2(DateTime.Today)).ToList();
            Assert.Equal(42, Assert.Single(today).TicketNumber);
            Assert.Equal(ticket.Guid, today[0].Guid);
        }

        [Fact]
        public async Task An_update_is_found_and_installed_from_a_newer_appinstaller_and_not_from_an_older_one()
        {
            // Binding to port 0 lets the system pick a free port. The listener is then stopped so
            // that the HTTP listener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var server = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/" } };
            server.Start();
            var version = "999.0.0.0";
            // The background loop answers every request with the same installer manifest until the
            // listener stops. It reads version afresh each time, so changing the variable changes
            // what the next check sees.
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes($@"<?xml version=""1.0"" encoding=""utf-8""?><AppInstaller xmlns=""http://schemas.microsoft.com/appx/appinstaller/2018"" Version=""1.0.0.0"" Uri=""http://127.0.0.1:{port}/MainPOS.appinstaller"">
                        <MainPackage Name=""{Package.Current.Id.Name}"" Version=""{version}"" Uri=""http://127.0.0.1:{port}/MainPOS.msixbundle"" /></AppInstaller>");
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
            // The updater finds the manifest through this stored preference, so it must be set
            // before the check.
            new UwpLocalPreferencesService().Set(UWPAutoUpdater.UpdateInstallerLocation, $"http://127.0.0.1:{port}/MainPOS.appinstaller");
            var updater = new UWPAutoUpdater();
            updater.SetDependencies(_log, Fake<IGlobalState>((m, a) => m.Name == "get_Environment" ? "local" : null));     // a device of the local environment

            var found = await updater.CheckForUpdatesAsync();
            Assert.True(found.ShouldUpdate, found.ErrorMessage);
            Assert.True(await updater.TryUpdateAsync(found));
            Assert.Equal($"http://127.0.0.1:{port}/MainPOS.msixbundle", AppServiceConnection.Updates.Last());

            // Now the offered version is lower. TryUpdateAsync with no earlier result checks
            // again, declines, and adds no entry.
            version = "0.0.0.1";
            Assert.False(await updater.TryUpdateAsync());
            Assert.Single(AppServiceConnection.Updates);
        }

        /// <summary>A service that answers each call as the test says.</summary>
        public class FakeService : DispatchProxy
        {
            /// <summary>
            /// Invoke is called for every interface member, with its MethodInfo and arguments.
            /// Property getters arrive as get_ methods, and whatever Answer returns becomes the
            /// member's value.
            /// </summary>
            public Func<MethodInfo, object[], object> Answer;
            protected override object Invoke(MethodInfo method, object[] args) => Answer(method, args);
        }

        static T Fake<T>(Func<MethodInfo, object[], object> answer)
        {
            // DispatchProxy.Create builds a proxy of T derived from FakeService, and the cast
            // through object reaches its Answer field.
            var fake = DispatchProxy.Create<T, FakeService>();
            ((FakeService)(object)fake).Answer = answer;
            return fake;
        }

        [Fact]
        public async Task Storage_preferences_device_network_power_location_serial_and_memory_as_their_callers_use_them()
        {
            IStorageService storage = new UwpStorageService();
            // The orders database sits under the package's LocalState folder, inside the data
            // folder that the static constructor set.
            Assert.Equal(Path.Combine(Data, "Packages", Package.Current.Id.FamilyName, "LocalState", "Orders"), storage.PosTicketRecordsDatabasePath);
            Assert.True(await storage.GetFreeSpace() > 0);
            IFileStorage files = new FileStorage();
            // The file starts with a UTF-8 byte order mark. The 3 mark bytes plus the 7 bytes of
            // JSON give the 10 read back, so reading as a stream keeps the mark.
            await files.WriteBytesAsync("config.json", Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("{\"a\":1}")).ToArray());
            using (var stream = await files.ReadAsStreamAsync("config.json", Environment.SpecialFolder.ApplicationData))
                Assert.Equal(10, stream.Length);
            // A file in the application base directory is read as packaged content, and
            // ReadAsString drops its mark.
            File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "bom.txt"), Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("packaged")).ToArray());
            Assert.Equal("packaged", await files.ReadAsString("bom.txt"));

            ILocalPreferences preferences = new UwpLocalPreferencesService();
            preferences.Set("Tiles", new[] { 3, 4 });
            Assert.Equal(new[] { 3, 4 }, preferences.Get<int[]>("Tiles"));
            Assert.Null(preferences.Get("Nothing"));
            ISecureStorage secure = new UwpSecureStorageService();
            await secure.SetAsync("ApiToken", "t-1");
            Assert.Equal("t-1", await secure.GetAsync("ApiToken"));

            IAppInfo app = new AppInfo();
            Assert.Equal(Package.Current.Id.FamilyName, app.PackageName);
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", app.GetVersion());
            Assert.False(string.IsNullOrEmpty(app.Model) || string.IsNullOrEmpty(app.OperatingSystem));
            Assert.Equal("UWP", new UwpDeviceInfoService().Platform);
            Assert.Equal(Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet, new UwpConnectivityService().CheckConnection(false));
            Assert.InRange(new UwpBatteryService().BatteryCapacity, 0, 100);
            Assert.Equal(0, (await new UwpGpsService().GetLocationAsync()).Latitude);     // no positioning device: no known location
            // The serial port set in the static constructor is the only device listed.
            Assert.Equal("/dev/ttyUSB7", Assert.Single(await new UwpUsbService().GetUsbDevices()).Name);
            Assert.True(new UwpDiagnosticsService().GetHeapInfo().Used > 0);
        }

        [Fact]
        public void The_pin_pad_factory_hands_the_service_that_the_device_EFT_provider_names()
        {
            var state = DispatchProxy.Create<IGlobalState, Providers>();
            var factory = new UWPPinPadFactory();

            Assert.True(factory.Init(_log, state, null, null));

            // Each name is mapped through its provider type. The first two types yield
            // ExternalPinPadService, the third StandalonePinPadService and the fourth
            // SixPinPadService.
            Assert.Equal(new[] { "ExternalPinPadService", "ExternalPinPadService", "StandalonePinPadService", "SixPinPadService" },
                new[] { "Card", "CCV", "iZettle", "Six" }.Select(name => factory.GetPinPadService(name).GetType().Name));
        }

        /// <summary>The device's EFT providers, as the activation sets them.</summary>
        public class Providers : DispatchProxy
        {
            /// <summary>
            /// Any other member returns the default of its value type, such as 0 or false, and null
            /// for reference types and void.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name == "get_EftProviders"
                ? new List<Lantetec.Domain.Models.DeviceEftProvider>
                {
                    new() { Name = "Card", ProviderType = Alvono.Base.Common.Enums.EftProviderType.Worldline },
                    new() { Name = "CCV", ProviderType = Alvono.Base.Common.Enums.EftProviderType.CCV },
                    new() { Name = "iZettle", ProviderType = Alvono.Base.Common.Enums.EftProviderType.IZettleMobile },
                    new() { Name = "Six", ProviderType = Alvono.Base.Common.Enums.EftProviderType.SixMobile },
                }
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
