using System.Reflection;
using System.Text;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Forms.Interfaces;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using BackOffice;
using KitchenScreen.Interfaces;
using KitchenScreen.Models;
using Lantetec.Domain.Interfaces;
using Till;
using Xunit;

namespace KitchenScreen.Tests
{
    /// <summary>A kitchen screen whose company does not send kitchen tickets through the cloud works with its proxy till: the
    /// master-till stand-in (stubs/Till) on 127.0.0.3, synced from the back-office stand-in (the kitchen screen, seed device 8, comes
    /// with the sync), and a till that stores its sale there.</summary>
    public class LocalServerModeTests
    {
        public class Settings : DispatchProxy
        {
            public static readonly KitchenScreenConfig Config = new() { DeviceId = 8, ProxyDeviceId = 7, ProxyDeviceIp = "127.0.0.3" };
            /// <summary>
            /// Any member other than the Config getter returns an already-completed Task, so
            /// awaited configuration calls finish at once.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name == "get_Config" ? Config : Task.CompletedTask;
        }

        public class NoLog : DispatchProxy
        {
            /// <summary>
            /// Every log call returns null and does nothing.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => null;
        }

        [Fact]
        public async Task TheKitchenScreenLogsInShowsItsOrdersAndReportsLineStatesToTheMasterTill()
        {
            // Port 0 lets the back office take a free port; the master till is given its URL.
            await using var backOffice = await BackOfficeServer.Start(0);
            using var master = await MasterTill.Start("127.0.0.3", backOffice.Url, "01000007", Directory.CreateTempSubdirectory("master-till").FullName);
            var sale = new Sale(40, 4, "Anna", 1, 1, 3, 1, 4);
            // KitchenDeviceIds [8] matches Config.DeviceId, so the line goes to this screen; the
            // quantity is 2.
            sale.AddSaleLine(new SaleLine(1, 1, 1, null, 2, 4.50m, 0, true, null, 9m, 2, false) { ItemDescription = "Soup", ProductTitle = "Soup", SendToKitchenScreen = true, KitchenDeviceIds = [8], VatGroupNumber = "L" });
            var ticket = SaleConverter.ConvertSaleToPosTicket(sale, 1);
            // Adds device info naming device 3 to the ticket before it is posted.
            ticket.Objects.Add(new PosTicketDeviceInfo { DeviceId = 3, DeviceNumber = 3 });
            // The sale is stored on the master till's HTTP endpoint; EnsureSuccessStatusCode
            // throws on any non-success status and fails the test.
            using (var till = new HttpClient())
                (await till.PostAsync("http://127.0.0.3:8088/api/posticket/store", new StringContent(ticket.Serialize(), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
            var screen = new KitchenScreen.Services.LocalServerApiService(DispatchProxy.Create<IConfigurationService, Settings>(), DispatchProxy.Create<ILogService, NoLog>());

            Assert.Equal("Anna", (await screen.Login("1234")).Name);
            var order = Assert.Single(await screen.GetKitchenOrders());
            // Compares the sale guid, description and quantity as one tuple, so a mismatch shows
            // all three.
            Assert.Equal((sale.Guid, "Soup", 2m), (order.SaleGuid, order.OrderLines.Single().ItemDescription, order.OrderLines.Single().Qty));
            order.OrderLines.Single().State = PosTicketOrderKitchenState.Preparing; // started
            Assert.True(await screen.UpdateState(order.SaleGuid, order.OrderLines));
            // Reads the order back from the master till's own ILocalOrderService to prove the
            // state change reached it.
            Assert.Equal(PosTicketOrderKitchenState.Preparing, master.Get<ILocalOrderService>().GetByGuid(sale.Guid).OrderLines.Single().KitchenState);
            order.OrderLines.Single().State = PosTicketOrderKitchenState.Ready; // finished: no longer the screen's
            Assert.True(await screen.UpdateState(order.SaleGuid, order.OrderLines));
            // Once its line is Ready, the order is no longer in the list the screen fetches.
            Assert.Empty(await screen.GetKitchenOrders());
        }
    }
}
