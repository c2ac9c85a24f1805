using BackOffice;
using KitchenScreen.Tests;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.SelfCheckout;
using System.Text.Json.Nodes;
using Xamarin.Forms;
using Xunit;

namespace SelfCheckout.Tests
{
    /// <summary>The kiosk as its host starts it, on the text host, against the back-office stand-in on the address that a
    /// local activation code maps to (localhost:62051, the local environment of Lantetec.Domain's embedded configuration).</summary>
    public class SelfCheckoutTests
    {
        // The container and the view models live in statics (DependencyBuilder.Current): one kiosk per process, so the jobs
        // run in turn through one start. The App's first Resolve verifies the whole container (SimpleInjector's verification on
        // first resolve), so a registration of DependencyBuilder that cannot be built fails this test at its start.
        [Fact]
        public async Task Activate_sync_scan_remove_language_settings_session_timeout_cancel()
        {
            var data = Directory.CreateTempSubdirectory("sco").FullName;
            // .NET takes LocalApplicationData from XDG_DATA_HOME on Unix, so the kiosk's databases
            // and printed receipts land in this fresh directory and every run starts with empty
            // storage.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // the seed, with an item whose price the terminal declines (an amount ending in 99 cents)
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["items"].AsArray().Add(JsonNode.Parse("""{ "ItemId": 13, "Name": "Gum", "VatGroupId": 1, "Status": 4, "CompanyId": 1, "ItemPrices": [ { "ItemPriceId": 130, "ItemId": 13, "Barcode": "8710000000013", "Price": 0.99 } ] }"""));
            // The extended seed goes to the temporary directory, so the seed.json next to the test
            // binaries is never changed.
            File.WriteAllText(Path.Combine(data, "seed.json"), seed.ToJsonString());
            await using var backOffice = await BackOfficeServer.Start(62051, Path.Combine(data, "seed.json"));
            await using var payPlaza = await PayPlaza.PayPlazaServer.Start(62052); // the seed's self-checkout pays on this terminal
            string[] Receipts() => Directory.GetFiles(data, "Print_*", SearchOption.AllDirectories); // 003's PrintServiceToFile
            // SpinUntil returns false when the 30 seconds pass, and the thrown message names the
            // step that did not finish.
            Action Until(string what, Func<bool> done) => () => { if (!SpinWait.SpinUntil(done, 30000)) throw new TimeoutException(what); };
            // This resolves at the point where the script runs it, after the App has built the
            // container. A 1 second timeout lets the cancellation be seen within the script's
            // wait, and it is raised back to 60 so the later steps are not cut short.
            var sessions = (Action)(() => { var s = DependencyBuilder.Current.Resolve<SessionManager>(); s.TimeoutSeconds = 1; s.CountdownSeconds = 3; });
            var screen = new StringWriter();
            var script = new Script(screen, 30000,
                "wait Activation code", "type CodeEntry 09999999", "tap ActivateButton", "wait Invalid activation code.",
                "type CodeEntry 01000099", "tap ActivateButton", "wait is not known",
                "type CodeEntry 01000010", "tap ActivateButton", "wait === SalePage", "wait Scan your products",
                "scan 8710000000010", "wait Cola", "scan 8710000000011", "wait Coffee", "wait 5.70",
                "scan 8799999999999", "wait [€ 5.70]", // an unknown barcode adds nothing (SaleViewModel ignores ProcessItemBarcode's false: no message)
                "tap netherlands.png", "wait Annuleren", "tap unitedKingdom.png", "wait Cancel",
                "scan 26837847", "wait === SettingsPage", "wait Demo Shop", "wait Synchronized at", "back", "wait === SalePage",
                // no input for the session's time: the sale is cancelled and the kiosk is home again, with a new sale
                sessions, "scan 8710000000010", "wait [€ 8.20]", "wait Scan your products", "gone Cola",
                "scan 8710000000011", "wait [€ 3.20]", (Action)(() => DependencyBuilder.Current.Resolve<SessionManager>().TimeoutSeconds = 60),
                "tap Cancel", "wait Scan your products", "gone Coffee",
                // by card on the seed's terminal (PayPlaza): 0.99 is declined (back to the sale, with the message); a loyalty card
                // scanned, then 3.49 approved (stored, printed, uploaded; "Paid", then home)
                "scan 8710000000013", "wait [€ 0.99]", "tap PayButton", "wait The payment failed.", "OK", "wait === SalePage", "wait [€ 0.99]",
                "scan LOY0001", "scan 8710000000010", "wait [€ 3.49]", "tap PayButton", "wait Print the merchant copy?", "No", "wait Thank you for your purchase",
                "wait === SalePage", "wait Scan your products", Until("receipt", () => Receipts().Length == 1),
                // settings: the last sale printed again, a full synchronization again (from the first record), Close asked and not confirmed
                "scan 26837847", "wait === SettingsPage", "tap Reprint last sale", Until("copy", () => Receipts().Length == 2),
                "tap Synchronize again", Until("synchronized", () => DependencyBuilder.Current.Resolve<IGlobalState>().LastSyncId > 0),
                "tap Close", "wait Do you really want to exit? [OK] / [Back]", "Back", "back", "wait === SalePage");
            // The host replaces the console and the synchronization context, so they are restored
            // in finally, even when the run throws.
            var (stdin, stdout) = (Console.In, Console.Out);
            var context = SynchronizationContext.Current;
            Console.SetIn(script);
            // Synchronized, because a StringWriter is not safe for writes from more than one
            // thread.
            Console.SetOut(TextWriter.Synchronized(screen));
            try
            {
                Lantetec.SelfCheckout.Host.Program.RegisterPlatformServices();
                TextHost.Run(() => Lantetec.SelfCheckout.Host.Program.StartScanner(new App()));
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // Failed stays null only when every step passed, and the screen transcript is attached
            // to show where it stopped.
            Assert.True(script.Failed == null, script.Failed + "\n" + screen);
            Assert.DoesNotMatch(@"\w\*", screen.ToString()); // every text the screens and dialogs showed was found (a missing one is its key and *)
            // the paid sale is in the records database and the back office has it (uploaded in the background)
            var paid = DependencyBuilder.Current.Resolve<IPosTicketRecordRepository>().GetLastSale();
            using var http = new HttpClient { BaseAddress = new Uri(backOffice.Url) };
            // The token the kiosk holds after activation, so the query runs as that kiosk.
            http.DefaultRequestHeaders.Add("ApiToken", await DependencyBuilder.Current.Resolve<IGlobalState>().GetApiToken());
            var uploaded = await http.GetStringAsync($"PosTicket/GetPosTicketsForRefund?transactionIdentifier=1_1_9_{paid.TicketNumber}");
            // The Guid ties the uploaded ticket to the exact sale in the local records.
            Assert.Contains(paid.Guid.ToString(), uploaded);
            Assert.Contains("LOY0001", uploaded); // the loyalty card scanned into the sale
            // the resync updated what the first sync had inserted: no record failed
            Assert.Empty(DependencyBuilder.Current.Resolve<IRepository<Lantetec.Domain.Data.FailedImportRecord>>().GetAll());
        }
    }
}
