using System.Text;
using System.Text.Json.Nodes;
using Alvono.Base.Extensions;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using BackOffice;
using Xamarin.Forms;
using Xunit;

namespace KitchenScreen.Tests
{
    /// <summary>The kitchen screen as its host starts it, on the text host, against the back-office stand-in on the address
    /// that a local activation code maps to (localhost:62050); a till's order is posted to the app's server on 127.0.0.1:8088.</summary>
    public class KitchenScreenTests
    {
        static void Post(string json)
        {
            using var client = new HttpClient();
            // Blocks with .Result because Script runs its actions synchronously. The server's body
            // must be exactly "true".
            var answer = client.PostAsync("http://127.0.0.1:8088/api/service/post", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            Assert.Equal("true", answer.Content.ReadAsStringAsync().Result);
        }

        // A till (activated with its own code) stores a sale with one kitchen line in the back office, serialized as the till does.
        static void StoreSale(string backOffice)
        {
            using var client = new HttpClient { BaseAddress = new Uri(backOffice) };
            // The ApiToken from the activation answer is sent as a header on the store request.
            var token = JsonNode.Parse(client.GetStringAsync("DeviceActivations/activate/01000003").Result)["ApiToken"].ToString();
            client.DefaultRequestHeaders.Add("ApiToken", token);
            var sale = new Sale(21, 4, "Anna", 1, 1, 3, 1, 4);
            sale.AddSaleLine(new SaleLine(1, 1, 1, null, 1, 4.50m, 0, true, null, 9m, 2, false) { ProductTitle = "Soup", SendToKitchenScreen = true, VatGroupNumber = "L" });
            var ticket = SaleConverter.ConvertSaleToPosTicket(sale, 1).Serialize();
            Assert.True(client.PostAsync("PosTicket/store2", new StringContent(ticket, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
        }

        /// <summary>
        /// Created is taken once, when the class loads. Order.Replace("17", "18") turns every "17"
        /// into "18": OrderId and OrderNumber become 18, the SaleGuid ends in e18, and line ids 171
        /// and 172 become 181 and 182, giving a second, distinct order.
        /// </summary>
        static readonly string Order = @"{""Created"":""" + DateTime.UtcNow.ToString("o") + @""",""OrderId"":17,""OrderNumber"":""17"",""OrderState"":1,""SaleGuid"":""5b0c2f9e-2d1a-4c43-9a39-6f1f0c1d2e17"",""TableName"":""Table 4"",
            ""Remark"":""no onions"",""OrderLines"":[{""Id"":171,""ItemDescription"":""Burger"",""Qty"":2},{""Id"":172,""ItemDescription"":""Fries"",""Qty"":1}]}";

        // The app keeps its container and view models in statics (DependencyResolver.Current, MainViewModel.Default) and its
        // server on a fixed port: one app per process, so the jobs run in turn through one start.
        [Fact]
        public async Task Activate_log_in_receive_start_finish_remove_history_tiles_language_log_out_deactivate()
        {
            var data = Directory.CreateTempSubdirectory("ks").FullName;
            // Points the app's per-user data at a fresh folder, so no activation or data from an
            // earlier run carries over.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // Port 62050 is fixed because the local activation codes map to that address.
            await using var backOffice = await BackOfficeServer.Start(62050);
            var screen = new StringWriter();
            // Each wait or gone step waits at most 20000 ms.
            var script = new Script(screen, 20000,
                "wait Activation code", "type CodeEntry 01000009", "tap ActivateButton", "wait is not known",
                "type CodeEntry 01000006", "tap ActivateButton",
                "wait === LoginPage", "type PinEntry 9999", "tap LoginButton", "wait PIN code not found", "ok",
                "type PinEntry 1234", "tap LoginButton", "wait === MainPageEx",
                (Action)(() => Post(Order)), "wait #17 Table 4", "show", "wait New", "wait 2 x Burger",
                "tap #17 Table 4", "wait Preparing", "tap #17 Table 4", "wait Closed", "gone #17",
                (Action)(() => Post(Order.Replace("17", "18"))), "wait #18 Table 4", "tap Remove", "gone #18",
                (Action)(() => StoreSale(backOffice.Url)), "tap Refresh", "wait 1 x Soup",
                "tap Refresh", (Action)(() => Thread.Sleep(1000)), "wait 1 x Soup", // an order already known comes back on the screen
                "tap #21", "wait Preparing", "tap #21", "wait Closed", "gone #21", (Action)(() => Thread.Sleep(6000)), "gone #21", // the back office has it done
                "tap settings.png", "wait Show history", "tap Show history", "wait === HistoryPage", "wait #17 Table 4", "tap Cancel",
                "wait === MainPageEx", "tap settings.png", "wait Tiles", "tap Tiles", "wait === SettingsPage", "type RowsEntry 3", "tap SaveButton",
                "wait === MainPageEx", "tap settings.png", "wait NL", "tap NL", "wait Vernieuwen",
                "tap logout.png", "wait Wilt u uitloggen?", "yes", "wait === LoginPage",
                "type PinEntry 1234", "tap LoginButton", "wait === MainPageEx", "tap settings.png", "wait Deactiveren", "tap Deactiveren",
                "wait Wilt u dit apparaat deactiveren?", "yes", "wait === RegisterPage");
            // The host reads from and writes to the console and may change the synchronization
            // context, so all three are saved here and restored in the finally block.
            var (stdin, stdout) = (Console.In, Console.Out);
            var context = SynchronizationContext.Current;
            Console.SetIn(script);
            // Synchronized because the app may write from several threads while Script reads the
            // same writer.
            Console.SetOut(TextWriter.Synchronized(screen));
            try
            {
                global::KitchenScreen.Host.Program.RegisterPlatformServices();
                TextHost.Run(() => new App());
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // Failed stays null only if every step passed. On failure, the message carries the
            // whole screen transcript.
            Assert.True(script.Failed == null, script.Failed + "\n" + screen);
        }
    }
}
