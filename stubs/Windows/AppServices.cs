// Stand-in for Windows.ApplicationModel.AppService and the companion apps that 003 talks to through it, played here as
// plain stand-ins inside the process:
//   com.alvono.journalservice (the POS journal app; served when its package is installed): Auth; Reprint and Refund of a
//     ticket, which it keeps in its journal (journal.json in its LocalState); LocalTransactions since a date from that journal.
//   com.alvono.webserver (the app's own full-trust companion): Update to the package at PackageUpdateLocation (recorded).
//   com.alvono.platformservice (the app's full-trust companion for the cash drawers): Drawers, OpenDrawer <name>, Close.
using System.Text.Json;
using System.Text.Json.Nodes;
using Windows.Devices.PointOfService;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Management.Deployment;

namespace Windows.ApplicationModel.AppService
{
    public enum AppServiceConnectionStatus { Success, AppNotInstalled, AppUnavailable, AppServiceUnavailable, Unknown }
    public enum AppServiceResponseStatus { Success, Failure, ResourceLimitsExceeded, Unknown }

    public sealed class AppServiceClosedEventArgs { }

    public sealed class AppServiceResponse
    {
        internal AppServiceResponse(AppServiceResponseStatus status, ValueSet message) { Status = status; Message = message; }
        public AppServiceResponseStatus Status { get; }
        public ValueSet Message { get; }
    }

    public sealed class AppServiceConnection : IDisposable
    {
        /// <summary>Update locations the webserver companion was asked to install, in order.</summary>
        public static readonly List<string> Updates = new List<string>();

        Func<ValueSet, ValueSet> _service;

        public string AppServiceName { get; set; }
        public string PackageFamilyName { get; set; }
        /// <summary>The stand-in companions never close a connection.</summary>
        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed { add { } remove { } }

        public Task<AppServiceConnectionStatus> OpenAsync()
        {
            var package = new PackageManager().FindPackagesForUser(string.Empty, PackageFamilyName ?? "").FirstOrDefault();
            if (package == null) return Task.FromResult(AppServiceConnectionStatus.AppNotInstalled);
            _service = AppServiceName switch
            {
                "com.alvono.journalservice" => m => Journal(Path.Combine(Windows.Storage.ApplicationData.PackageFolder(package), "journal.json"), m),
                "com.alvono.webserver" => WebServer,
                "com.alvono.platformservice" => Platform,
                _ => null
            };
            return Task.FromResult(_service == null ? AppServiceConnectionStatus.AppServiceUnavailable : AppServiceConnectionStatus.Success);
        }

        public Task<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            if (_service == null) throw new InvalidOperationException("The connection is not open.");
            // The companion's handler runs on the caller's thread and the returned task is already
            // complete, whereas Windows hands the message to the app service and completes the
            // operation when the service answers.
            try { return Task.FromResult(new AppServiceResponse(AppServiceResponseStatus.Success, _service(message))); }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidCastException)
            { return Task.FromResult(new AppServiceResponse(AppServiceResponseStatus.Failure, new ValueSet())); }
        }

        public void Dispose() => _service = null;

        static readonly object JournalGate = new object();

        static ValueSet Journal(string file, ValueSet message)
        {
            lock (JournalGate)
            {
                var journal = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray();
                switch ((string)message["Command"])
                {
                    case "Auth":
                        return new ValueSet { ["Status"] = "OK", ["Result"] = "{}" };
                    case "Reprint":
                    case "Refund":
                        var ticket = JsonNode.Parse((string)message["Body"]);
                        ticket["JournalCommand"] = (string)message["Command"];
                        journal.Add(ticket);
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllText(file, journal.ToJsonString());
                        return new ValueSet { ["Status"] = "OK" };
                    case "LocalTransactions":
                        var since = JsonSerializer.Deserialize<DateTime>((string)message["Body"]);
                        var transactions = new JsonArray(journal.Where(t => t["Created"].GetValue<DateTime>() >= since).Select(t => (JsonNode)new JsonObject
                        {
                            ["TicketNumber"] = t["TicketNumber"].GetValue<long>(), ["TransactionDate"] = t["Created"].GetValue<DateTime>(),
                            ["Guid"] = t["Guid"].GetValue<Guid>(), ["DeviceName"] = Environment.MachineName, ["PrintableReceipt"] = true
                        }).ToArray());
                        return new ValueSet { ["Status"] = "OK", ["Result"] = transactions.ToJsonString() };
                    default:
                        return new ValueSet { ["Status"] = "Unknown command" };
                }
            }
        }

        static ValueSet WebServer(ValueSet message)
        {
            if ((string)message["Command"] != "Update" || !(message.TryGetValue("PackageUpdateLocation", out var location) && location is string uri && uri.Length > 0))
                return new ValueSet { ["ErrorMessage"] = "No package to update to." };
            lock (Updates) Updates.Add(uri);
            return new ValueSet();
        }

        static ValueSet Platform(ValueSet message)
        {
            if (message.ContainsKey("Drawers")) return new ValueSet { ["Drawers"] = CashDrawer.Devices.Select(d => d.Name).ToArray() };
            if (message.TryGetValue("OpenDrawer", out var name))
                return new ValueSet { ["Status"] = CashDrawer.Devices.FirstOrDefault(d => d.Name == (string)name) is { } drawer && CashDrawer.Open(drawer.Id) };
            return new ValueSet { ["Status"] = true };
        }
    }
}
