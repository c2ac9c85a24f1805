using System.Net;
using System.Net.Http.Json;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.Base.Utils.ReceiptObjects.Kitchen;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.WebSocketCommunication;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Services;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using EmbedIO.WebApi;
using GallaVel.Data;
using GallaVel.Data.TicketStorage;
using KitchenPrinter;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Parking;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;
using Lantetec.Domain.WebServers;
using Lantetec.Ticketstorage.Interfaces;
using Newtonsoft.Json;
using QuabeZo.Shared.Models.Orders;
using SimpleInjector;
using Till;

namespace Lantetec.Domain.Tests;

/// <summary>Kitchen orders, ticket upload and clean-up, tills behind a master till, the POS web socket: the services
/// wired as 008's DependencyBuilder wires them, on the test till against the back-office stand-in.</summary>
public class MasterTillTests
{
    /// <summary>
    /// Each registration is a singleton, so every consumer in one test shares the same database,
    /// repositories and services. The records database is initialized inside its factory, so
    /// nothing gets it before InitializeSqlite has run.
    /// </summary>
    static void Services(Container c, string folder)
    {
        c.Register<IPosTicketRecordsDatabaseService>(() =>
        {
            var db = new PosTicketRecordsDatabaseService(Path.Combine(folder, "records"));
            db.InitializeSqlite("demo-db-password");
            return db;
        }, Lifestyle.Singleton);
        c.Register<IPosTicketRecordRepository, PosTicketRecordRepository>(Lifestyle.Singleton);
        c.Register<IPosTicketProcessorStateRepository, PosTicketProcessorStateRepository>(Lifestyle.Singleton);
        c.Register<IParkedOrderRepository, ParkedOrderRepository>(Lifestyle.Singleton);
        c.Register<IOrderRepository, OrderRepository>(Lifestyle.Singleton);
        c.Register<IOrderLineRepository, OrderLineRepository>(Lifestyle.Singleton);
        c.Register<IPosTransactionStorageItemRepository, PosTransactionStorageItemRepository>(Lifestyle.Singleton);
        c.Register<ITransactionStorage, SqliteTransactionStorage>(Lifestyle.Singleton);
        c.Register<ILocalOrderService, LocalOrderService>(Lifestyle.Singleton);
        c.Register<IKitchenPrinterService, KitchenPrinterService>(Lifestyle.Singleton);
        c.Register<IKitchenScreenService, KitchenScreenService>(Lifestyle.Singleton);
        c.Register<IWebSocketService, WebsocketService>(Lifestyle.Singleton);
        c.Register<ILocalServerApiService, LocalServerApiService>(Lifestyle.Singleton);
        c.Register<IPosTicketProcessService, PosTicketProcessService>(Lifestyle.Singleton);
        c.Register<ITransactionCleanupService, TransactionCleanupService>(Lifestyle.Singleton);
        c.Register<PosTicketUploader>(Lifestyle.Singleton);
        c.Register<KitchenService>(Lifestyle.Singleton);
    }

    /// <summary>
    /// Copies the registration reply into GlobalState, and a failed registration fails the test
    /// with the server's error message. Storing and uploading need this step first, because the
    /// back office refuses a till that is not activated, as the first Process call in the upload
    /// test shows.
    /// </summary>
    static async Task Activate(Till till, string code = "01000003")
    {
        var result = await till.Get<ISyncWebApi>().RegisterDevice(new RegisterDeviceRequest { Code = code });
        Assert.True(result.Success, result.ErrorMessage);
        await till.GlobalState.FillGlobalStateAsync(result);
    }

    /// <summary>
    /// Every line costs 2.50 at 21% VAT, in kitchen group 1 and VAT group H. The Kitchen flag sets
    /// SendToKitchenScreen, which decides what reaches the kitchen. The upload and refund tests
    /// look these tickets up as 1_1_3_ followed by the ticket number.
    /// </summary>
    static Sale Sale(int ticketNumber, params (string Name, bool Kitchen)[] lines)
    {
        var sale = new Sale(ticketNumber, 4, "Anna", 1, 1, 3, 1, 4);
        foreach (var (name, kitchen) in lines)
            sale.AddSaleLine(new SaleLine(1, 1, 1, null, 1, 2.50m, 0, true, null, 21m, 1, false) { ItemDescription = name, SendToKitchenScreen = kitchen, KitchenGroupId = 1, VatGroupNumber = "H" });
        return sale;
    }

    /// <summary>
    /// Converts the sale and adds device 3's PosTicketDeviceInfo to the ticket's objects.
    /// </summary>
    static PosTicket Ticket(Sale sale)
    {
        var ticket = SaleConverter.ConvertSaleToPosTicket(sale, 1);
        ticket.Objects.Add(new PosTicketDeviceInfo { DeviceId = 3, DeviceNumber = 3 });
        return ticket;
    }

    /// <summary>
    /// Handles one request by answering JSON true and returns the request body. The caller starts
    /// this before sending the sale, so the listener is already waiting when the post arrives.
    /// </summary>
    static async Task<string> ReceiveOnce(HttpListener screen)
    {
        var context = await screen.GetContextAsync();
        var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync("true"u8.ToArray());
        context.Response.Close();
        return body;
    }

    [Fact]
    public async Task APaidSalesKitchenLinesArePrintedOnTheKitchenPrinterAndPostedToTheKitchenScreen()
    {
        await using var till = await Till.Start(register: Services);
        var file = Path.Combine(till.Folder, "kitchen-printer.bin");
        // Port 0 lets the server pick a free port, read back through printer.Port for the printer
        // device's IpAddress; the test reads what was printed from the file.
        using var printer = KitchenPrinterServer.Start(0, file);
        using var screen = new HttpListener();
        screen.Prefixes.Add("http://127.0.0.13:8088/api/service/");
        screen.Start();
        var posted = ReceiveOnce(screen);
        var devices = till.Get<IRepository<Device>>();
        // Both devices are enabled, in location 1 and kitchen group 1, matching the global state
        // set below and the sale lines' KitchenGroupId, so the lines reach both of them.
        devices.Add(new Device { Id = 10, Name = "Grill", Type = DeviceTypeEnum.KitchenPrinter, IpAddress = $"127.0.0.1:{printer.Port}", LocationId = 1, KitchenGroupId = 1, IsEnabled = true });
        devices.Add(new Device { Id = 11, Name = "Kitchen 1", IsKitchenScreen = true, IpAddress = "127.0.0.13", LocationId = 1, KitchenGroupId = 1, IsEnabled = true });
        till.Get<IRepository<Location>>().Add(new Location { Id = 1, Number = 1 });
        var state = till.GlobalState;
        (state.LocationId, state.CompanyId, state.KitchenPolicy, state.KitchenReceiptCount) = (1, 1, KitchenPolicyEnum.PrintPolicyBoth, 1);
        var sale = Sale(12, ("Burger", true), ("Cola", false));
        // Pays 5 for the two 2.50 lines, so the sale is settled in full before it goes to the
        // kitchen.
        Alvono.SaleEngine.Services.PaymentService.Pay(sale, 5m, 5m, PaymentType.Cash());

        await till.Get<KitchenService>().Send(sale);

        // Only Burger has SendToKitchenScreen set, so Cola is left out of the posted order;
        // WaitAsync fails the test after 10 seconds instead of waiting forever.
        var order = JsonConvert.DeserializeObject<KitchenOrderDto>(await posted.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(sale.Guid, order.SaleGuid);
        Assert.Equal(new[] { "Burger" }, order.OrderLines.Select(l => l.ItemDescription));
        byte[] printed = [];
        // The file is filled after Send returns, so it is polled every 50 ms, up to 100 times
        // (about 5 seconds), until it holds bytes.
        for (var i = 0; i < 100 && printed.Length == 0; i++, await Task.Delay(50))
            printed = File.Exists(file) ? await File.ReadAllBytesAsync(file) : [];
        Assert.Equal(new byte[] { 0x1B, 0x40, 0x1D, 0x76, 0x30, 0, 64, 0 }, printed[..8]); // initialize, raster image 64 bytes (512 dots, 80 mm) wide
        Assert.Equal(new byte[] { 0x1D, 0x56, 66, 3 }, printed[^4..]);                       // feed and cut
        // Bytes 8 and 9 give the row count as the low byte plus 256 times the high byte, each row
        // is 64 bytes, and 10 header bytes and 4 trailing bytes frame the rows. For example, 0x90
        // and 0x01 give 400 rows and a length of 10 + 25600 + 4 = 25614.
        Assert.Equal(10 + 64 * (printed[8] + printed[9] * 256) + 4, printed.Length);
        // the raster is the kitchen ticket of the order's kitchen line, as the till's PrintServiceFactory renders it: the same
        // ticket sent again through the kitchen printer service comes out byte for byte the same
        var kitchenSale = sale.Copy();
        // Removes the Cola line so the copy holds only the kitchen line, as the kitchen print did.
        kitchenSale.SaleLines.Remove(kitchenSale.SaleLines.Single(l => !l.SendToKitchenScreen));
        var lines = new KitchenPrint().GetPrintLines(ReceiptInfo.ForKitchenPrint(SaleConverter.ConvertSaleToPosTicket(kitchenSale, 1), 1, state.PrintKitchenRemarkArea, state.OrderNumberPrinting));
        // Prints on the device named Grill, so the bytes are added to the same file after the
        // first print.
        till.Get<IKitchenPrinterService>().Print("Grill", till.Get<IPrintServiceFactory>().ConvertToBytes(lines));
        var both = printed;
        // Polls until the file holds at least twice the first print, so the tail after the first
        // print can be compared with it.
        for (var i = 0; i < 100 && both.Length < 2 * printed.Length; i++, await Task.Delay(50))
            both = await File.ReadAllBytesAsync(file);
        Assert.Equal(printed, both[printed.Length..]);
    }

    [Fact]
    public async Task StoredTicketsAreUploadedInOrderRetriedAfterARefusalAndCleanedUpOnceOld()
    {
        await using var till = await Till.Start(register: Services);
        var records = till.Get<IPosTicketRecordRepository>();
        // Three one-line tickets numbered 1 to 3. Tickets 1 and 2 are dated eight days back and
        // ticket 3 is dated now, which is what the clean-up at the end tells apart.
        var tickets = new[] { 1, 2, 3 }.Select(n => Ticket(Sale(n, ("Cola", false)))).ToList();
        foreach (var ticket in tickets)
            records.Add(new PosTicketRecord { Guid = ticket.Guid, SerializedPosTicket = ticket.Serialize(), TicketNumber = ticket.TicketNumber, Created = ticket.TicketNumber < 3 ? DateTime.Today.AddDays(-8) : DateTime.Now });
        var process = till.Get<IPosTicketProcessService>();

        await process.Process(); // not activated: the back office refuses the first ticket and the upload stops there
        // All three still count as not uploaded, including the two the first pass never reached.
        Assert.Equal(3, process.GetNotUploadedCount());
        till.GlobalState.WebUrl = till.BackOffice.Url; // the refusal wiped the device's database
        await Activate(till);
        // The till is now activated, so this pass uploads all three tickets in order.
        await process.Process();

        Assert.Equal(0, process.GetNotUploadedCount());
        using var http = new HttpClient { BaseAddress = new Uri(till.BackOffice.Url) };
        // The queries send the till's ApiToken, read from the global state that Activate filled.
        http.DefaultRequestHeaders.Add("ApiToken", await till.GlobalState.GetApiToken());
        foreach (var ticket in tickets)
            Assert.Contains(ticket.Guid.ToString(), await http.GetStringAsync($"PosTicket/GetPosTicketsForRefund?transactionIdentifier=1_1_3_{ticket.TicketNumber}"));
        await till.Get<ITransactionCleanupService>().CleanupAsync(); // uploaded and older than a week: removed
        // Only ticket 3, created now, remains; tickets 1 and 2 were uploaded and are eight days
        // old.
        Assert.Equal(new[] { tickets[2].Guid }, records.GetAll().Select(r => r.Guid));
    }

    [Fact]
    public async Task WebSocketServiceSendReachesAClientOfThePosWebServer()
    {
        // The service is built directly, without the container, and passed to the server, so Send
        // reaches that server's socket clients.
        var webSocketService = new WebsocketService();
        using var server = new TestPosWebServer(webSocketService);
        // NoApi is an empty controller, so the server exposes no API actions besides the socket
        // the client uses.
        server.Start(() => new NoApi());
        using var client = new WsClient("ws://127.0.0.14:8088/pos");
        // Each TaskCompletionSource is completed by the first event of its kind; TrySetResult
        // ignores any later ones.
        var (connected, message, action) = (new TaskCompletionSource(), new TaskCompletionSource<string>(), new TaskCompletionSource<WebSocketMessageAction>());
        client.Connected += (_, _) => connected.TrySetResult();
        client.MessageReceived += (_, m) => message.TrySetResult(m);
        client.ActionReceived += (_, a) => action.TrySetResult(a);
        // Waits up to 500 × 20 ms (10 seconds) for the server to listen, so the client does not
        // connect before the port is bound.
        for (var i = 0; i < 500 && !server.IsListening; i++) await Task.Delay(20);
        // The connect is not awaited here; the Connected event shows when it has finished.
        client.ConnectAsync();
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // The object goes out as JSON text and arrives through MessageReceived; the action value
        // arrives through ActionReceived.
        webSocketService.Send(new { Order = 12 });
        webSocketService.Send(WebSocketMessageAction.KitchenStateChanged);

        Assert.Equal("{\"Order\":12}", await message.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal(WebSocketMessageAction.KitchenStateChanged, await action.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    class TestPosWebServer(IWebSocketService webSocketService) : PosWebServer(webSocketService, new NetworkService(null))
    {
        public override string[] UrlPrefixes => ["http://127.0.0.14:8088"];
    }

    class NoApi : WebApiController;

    [Fact]
    public async Task ATillBehindAMasterTillStoresParksRestoresAndRefundsThroughIt()
    {
        // Adds ProxyParkingProvider, so this till's parking calls go to the master till.
        await using var till = await Till.Start(register: (c, folder) =>
        {
            Services(c, folder);
            c.Register<IParkingProvider, ProxyParkingProvider>(Lifestyle.Singleton);
        });
        using var master = await MasterTill.Start("127.0.0.2", till.BackOffice.Url, "01000007", Path.Combine(till.Folder, "master"));
        await Activate(till);
        // ProxyDeviceId 7 names the device added on the next line, whose IpAddress is the master's
        // address.
        till.GlobalState.ProxyDeviceId = 7;
        till.Get<IRepository<Device>>().Add(new Device { Id = 7, Name = "Master till", IpAddress = "127.0.0.2", LocationId = 1 });
        var api = till.Get<ILocalServerApiService>();
        var parking = till.Get<IParkingProvider>();

        var parked = Sale(20, ("Burger", true));
        parked.TicketTypeEnum = TicketTypeEnum.ParkedSale;
        // Stores the parked ticket through the local server API, which puts it on the master,
        // where the overview then lists it.
        var stored = await api.Store(Ticket(parked));
        Assert.True(stored.Success, stored.ErrorMessage);
        var overview = await parking.GetSalesOverviewsOfLocation(1);
        Assert.Equal(parked.Guid, Assert.Single(overview.OrdersOverviews).SaleGuid);
        // Reserving from this till locks the sale on the master, so the master's own
        // ReserveOrderForRestore with 4 gets AlreadyReserved.
        var reservation = await parking.Reserve(parked.Guid);
        Assert.Equal(PosTicketReservationEnum.Success, reservation.ReservationStatus);
        Assert.Equal("Burger", reservation.Sale.Deserialize<Sale>().SaleLines.Single().ItemDescription);
        Assert.Equal(PosTicketReservationEnum.AlreadyReserved, master.Get<ILocalOrderService>().ReserveOrderForRestore(parked.Guid, 4).ReservationStatus);

        var paid = Sale(21, ("Cola", false));
        Alvono.SaleEngine.Services.PaymentService.Pay(paid, 5m, 5m, PaymentType.Cash());
        // Marked finished after full payment, before it is converted and uploaded.
        paid.IsFinished = true;
        var ticket = Ticket(paid);
        var numbers = new List<(long Given, long Shown)>();
        foreach (var kitchenTicket in new[] { Ticket(Sale(22, ("Soup", true))), Ticket(Sale(23, ("Salad", true))) })
        {
            await new KitchenOrderActionHandler(api, till.GlobalState).Handle(kitchenTicket); // the master till numbers the kitchen order
            Assert.True((await api.Store(kitchenTicket)).Success);
            var order = master.Get<ILocalOrderService>().GetByGuid(kitchenTicket.Guid);
            // Pairs the order number the handler wrote into the ticket with the OrderId the master
            // stored for the same guid.
            numbers.Add((kitchenTicket.GetFirstOfType<PosTicketKitchenOrder>().OrderNumber, order.OrderId));
            order.OrderLines.ForEach(l => master.Get<ILocalOrderService>().UpdateKitchenState(l.Guid, PosTicketOrderKitchenState.Ready)); // the kitchen finished it
        }
        Assert.Equal(numbers.Select(n => n.Shown), numbers.Select(n => n.Given)); // each order has the number it was given, and the two differ
        Assert.NotEqual(numbers[0].Given, numbers[1].Given);
        // ContinueWith gives true only if the upload finished without a fault or cancellation, so
        // a failed upload fails the assertion and is not thrown.
        Assert.True((await till.Get<PosTicketUploader>().UploadPosTicket(ticket).ContinueWith(t => t.IsCompletedSuccessfully)));
        // Looks the uploaded ticket up through the local server API by its transaction identifier,
        // 1_1_3_21.
        var found = await api.GetPosTicketsForRefund("1_1_3_21");
        Assert.Equal(ticket.Guid, Assert.Single(found.PosTickets).Guid);
        // The first argument, 3 and then 4, names who asks for the lock. Asker 4 is refused while
        // 3 holds it, and gets it once 3 has released it.
        Assert.Equal(PosTicketReservationEnum.Reserved, (await api.ReservePosTicketForRefund(3, ticket.Guid)).Status);
        Assert.Equal(PosTicketReservationEnum.AlreadyReserved, (await api.ReservePosTicketForRefund(4, ticket.Guid)).Status);
        Assert.True(await api.ReleasePosTicketRefundLock(3, ticket.Guid));
        Assert.Equal(PosTicketReservationEnum.Reserved, (await api.ReservePosTicketForRefund(4, ticket.Guid)).Status);
    }

    [Fact]
    public async Task ATillWithoutAMasterTillFindsAndRestoresTheLocationsParkedSalesAtTheBackOffice()
    {
        await using var till = await Till.Start(register: (c, folder) =>
        {
            Services(c, folder);
            // RemoteParkingProvider sends the parking queries to the back office.
            c.Register<IParkingProvider, RemoteParkingProvider>(Lifestyle.Singleton);
        });
        await Activate(till);
        var parked = Sale(30, ("Burger", true));
        parked.TicketTypeEnum = TicketTypeEnum.ParkedSale;
        // The ticket type is ParkedSale, so the upload itself is what lists the sale among the
        // location's parked sales.
        await till.Get<PosTicketUploader>().UploadPosTicket(Ticket(parked)); // the parking till uploads the parked sale

        var overview = await till.Get<IParkingProvider>().GetSalesOverviewsOfLocation(1);

        // The predicate lets location 1 have other parked sales at the back office but requires
        // exactly one with this guid.
        Assert.Equal("Burger", Assert.Single(overview.OrdersOverviews, o => o.SaleGuid == parked.Guid).FirstItemName);
        // RestoreOrder fetches the whole sale from the back office by its guid.
        Assert.Equal("Burger", (await till.Get<BosApiService>().RestoreOrder(parked.Guid)).SaleLines.Single().ItemDescription);
    }
}

