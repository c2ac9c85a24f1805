/*
 * Checks ticketing against a local hub server: reserving and releasing timeslot capacity and
 * confirming it when the ticket is stored, looking up, rebooking and handing over online orders,
 * paying offline reseller orders, and round-tripping ticket barcodes. StartHub creates the server
 * together with a global state pointed at it and the web service that every ticketing service in a
 * test shares. Missing dependencies are filled with DispatchProxy types: Online always reports
 * true, Calls runs the delegate it is given, and With builds a service from the given parts and
 * fills the rest with no-op proxies.
 */
using System.Reflection;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.Ticketing.BarcodeGenerating;
using Lantetec.Domain.Utils;
using Tickethub;

namespace Lantetec.Domain.Tests;

/// <summary>Tickethub's capacity, online and offline orders against the Tickethub stand-in; ticket barcodes.</summary>
public class TicketingTests
{
    /// <summary>
    /// Every service in these tests logs through this one static proxy.
    /// </summary>
    static readonly ILogService Log = DispatchProxy.Create<ILogService, Till.Nothing>();

    static async Task<(TickethubServer Hub, IGlobalState State, TickethubWebservice Web)> StartHub()
    {
        var hub = await TickethubServer.Start();
        // The state is a proxy, so the hub URL, device name and company id are set here before the
        // web service is built around it.
        var state = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        (state.CapacityServiceUrl, state.DeviceName, state.CompanyBusinessId) = (hub.Url, "POS-1", "1");
        return (hub, state, new TickethubWebservice(state, Log));
    }

    /// <summary>The converter with the 9 % rate of VAT group 2 in the database.</summary>
    static OnlineOrderConverter Converter(Pos pos)
    {
        // Each call adds a row, so each test calls this only once, on its own Pos.
        pos.Get<IRepository<VatRate>>().Add(new VatRate { VatGroupId = 2, Percentage = 9m, StartDate = new DateTime(2020, 1, 1) });
        return new OnlineOrderConverter(pos.Get<IRepository<VatRate>>());
    }

    /// <summary>A sale of the offline reseller's ticket item, as the till puts it on a sale (001's line creation).</summary>
    static async Task<Sale> TicketSale(TickethubOfflineOrderService offline, decimal qty, SaleTimeslot timeslot = null)
    {
        // The search for "harbour" matches exactly one reseller, which has exactly one item.
        // Single throws if the hub's data changes that.
        var reseller = (await offline.GetResellers("harbour")).Single();
        var item = (await offline.GetResellerItems(reseller)).Single().ToDomain();
        var sale = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        // The line is built from the item's first variant, with its first price used as the manual
        // price. The optional timeslot is what capacity reservation works on.
        sale.AddSaleLine(SaleLineCreateService.CreateSaleLine(item, 0, 1, false, null, null, itemVariant: item.ItemVariants[0],
            manualPrice: item.ItemPrices[0], qty: qty, timeslot: timeslot));
        return sale;
    }

    [Fact]
    public async Task ATimeslotTicketIsReservedConfirmedWhenItsTicketIsStoredAndReleasedWhenStoppedWhileAFullTimeslotIsRefused()
    {
        using var pos = new Pos();
        var (hub, state, web) = await StartHub();
        await using var _ = hub;
        var offline = new TickethubOfflineOrderService(Log, web, state, Converter(pos));
        var capacity = new TickethubCapacityService(Log, web);
        // Capacity is queried again on every call, so each check sees the hub's current
        // availability.
        async Task<int> Available(int id) => (await capacity.GetTimeslots(new DateTime(2030, 6, 1), new DateTime(2030, 6, 1), 121531)).Single(t => t.TimeslotId == id).AvailableCapacity;
        var slots = await capacity.GetTimeslots(new DateTime(2030, 6, 1), new DateTime(2030, 6, 1), 121531);

        var sale = await TicketSale(offline, 2, slots.Single(t => t.TimeslotId == 501));
        Assert.True((await capacity.Reserve(sale)).IsSuccess);
        // After 2 tickets are reserved, slot 501 has nothing left, so the next reservation of 1
        // ticket is refused.
        Assert.Equal(0, await Available(501));
        Assert.False((await capacity.Reserve(await TicketSale(offline, 1, slots.Single(t => t.TimeslotId == 501)))).IsSuccess);

        var stopped = await TicketSale(offline, 1, slots.Single(t => t.TimeslotId == 502));
        Assert.True((await capacity.Reserve(stopped)).IsSuccess);
        Assert.Equal(7, await Available(502));
        // CartService is built with the real capacity service and a busy service that runs its
        // work, so StopSale actually releases the reservation: availability goes from 7 back to 8.
        Assert.True(await With<CartService>(capacity, DispatchProxy.Create<IBusyService, Calls>()).StopSale(stopped, needConfirm: false));
        Assert.Equal(8, await Available(502));

        // paid: the stored ticket's handler confirms the booking, whose ticket barcodes land on the line
        var handlers = new ActionHandlerManager(Log);
        handlers.Register(new TicketingConfirmCapacityActionHandler(capacity, DispatchProxy.Create<IDialogService, Till.Nothing>(), Log,
            DispatchProxy.Create<IBusyService, Calls>(), DispatchProxy.Create<ILocalizer, Till.Nothing>()));
        // The sale is marked finished before it is converted, so the ticket is stored as a
        // finished sale.
        sale.IsFinished = true;
        var ticket = SaleConverter.ConvertSaleToPosTicket(sale, 1);
        Assert.Equal(ActionHandleAggregatedResult.ResultType.Success, (await handlers.Handle(ActionHandlerEnum.StorePosTicket, ticket)).Result);
        Assert.Equal(2, sale.SaleLines[0].TicketDetails.Barcodes.Count);
        // Confirming keeps the reservation, so slot 501 stays at 0.
        Assert.Equal(0, await Available(501));
        // a booking is confirmed once: storing it again fails and its tickets are not printed
        Assert.NotEqual(ActionHandleAggregatedResult.ResultType.Success, (await handlers.Handle(ActionHandlerEnum.StorePosTicket, ticket)).Result);
        Assert.False(ticket.GetFirstOfType<PosTicketItemSale>().TicketDetails.CanPrintTickets);
    }

    [Fact]
    public async Task AnOnlineOrdersBarcodePutsItsLinesOnTheSaleItIsRebookedAndOnceHandedOverItCannotBeTakenAgain()
    {
        using var pos = new Pos();
        var (hub, state, web) = await StartHub();
        await using var _ = hub;
        var online = new TickethubOnlineOrderService(Log, web, state);
        var converter = Converter(pos);

        // scanned on the sale screen: the order's detail is shown, and OK puts its lines on the sale
        pos.Use<IOnlineOrderService>(online);
        // Every call on this connection proxy returns true, so the order service sees the till as
        // online.
        pos.Use(DispatchProxy.Create<IConnectionService, Online>());
        ((Alvono.Forms.Services.NavigationService)pos.Get<INavigationService>()).RegisterView<SellingTests.BarcodePage, ViewModels.OnlineOrderDetailViewModel>(Alvono.Forms.Enums.RoutingViewTypeEnum.PushModalAsync);
        var scanned = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        // The scripted "tap OK" confirms the order detail dialog, which is shown through
        // BarcodePage.
        pos.Run(() => pos.Get<OrderService>().ProcessOrderBarcode("9001000009001", scanned), "tap OK");
        Assert.Equal(("Amsterdam Icebar", 41m), (scanned.SaleLines.Single().ProductTitle, scanned.TotalAmount));

        var order = (await online.Search("9001000009001")).Single(); // what OrderService.ProcessOrderBarcode looks up
        Assert.True(order.CanConfirm && order.CanRebook && !order.IsPrepayment);
        var sale = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        await converter.MapToSale(order, sale);
        // VatId 2 comes from the VAT row that Converter adds to the repository.
        Assert.Equal(("Amsterdam Icebar", 2m, 41m, 2), (sale.SaleLines[0].ProductTitle, sale.SaleLines[0].Qty, sale.TotalAmount, sale.SaleLines[0].VatId));
        Assert.Equal(new[] { "7000000000011", "7000000000012" }, sale.PosTicketOrderInfo.Barcodes.Select(b => b.Barcode));

        Assert.True(await online.Rebook(order, new OnlineOrderRebooking { OldTimeslotId = 502, NewTimeslotId = 501 }));
        order = await online.Reload(order);
        Assert.Equal(501, order.OrderLines[0].TimeSlotId);
        // Rebooking from 501 to 599 is refused, while the earlier move from 502 to 501 succeeded.
        Assert.False(await online.Rebook(order, new OnlineOrderRebooking { OldTimeslotId = 501, NewTimeslotId = 599 }));

        // The first Update hands the order over. After that, reloading it by one of its ticket
        // barcodes shows CanConfirm as false, and a second Update fails.
        Assert.True(await online.Update(order));
        order = await online.GetByBarcode("7000000000012");
        Assert.False(order.CanConfirm);
        Assert.False(await online.Update(order));
    }

    [Fact]
    public async Task AnOfflineOrdersResellerItemsArePaidByTheOrder()
    {
        using var pos = new Pos();
        var (hub, state, web) = await StartHub();
        await using var _ = hub;
        var offline = new TickethubOfflineOrderService(Log, web, state, Converter(pos));

        // The partial name "ha" finds no reseller, while "harbour" finds exactly one.
        Assert.Empty(await offline.GetResellers("ha"));
        var reseller = (await offline.GetResellers("harbour")).Single();
        Assert.True(reseller.IsOffline);
        Assert.False(reseller.IsPrepayment);
        var sale = await TicketSale(offline, 3);
        Assert.Equal(2, sale.SaleLines[0].VatId);
        sale.PosTicketOrderInfo = new PosTicketOrderInfo { IsOfflineOrder = true, OrderReference = "HK-1", ResellerName = reseller.Name };
        // The order pays for the sale with a single OrderPayment of 61.5 for the 3 tickets (61.5 /
        // 3 = 20.50 each). The same amount is written to OrderAmount.
        offline.HandlePayment(sale);
        Assert.Equal(("OrderPayment", 61.5m), (sale.Payments.Single().PaymentType.Name, sale.Payments.Single().Amount));
        Assert.Equal(61.5m, sale.PosTicketOrderInfo.OrderAmount);
    }

    [Fact]
    public void TicketBarcodesOfEachKindRoundTripAndAChangedDigitIsRefused()
    {
        var time = new DateTime(2024, 6, 1, 10, 0, 0);
        var withoutDate = GeneratedTicketBarcodeParser.Parse(new GeneratedTicketBarcodeWithoutDate(301, 123456789).ToString());
        Assert.Equal((301, 123456789L), (withoutDate.TicketBarcodeAttractionId, withoutDate.SequenceNumber));
        var expiring = GeneratedTicketBarcodeParser.Parse<GeneratedTicketBarcodeWithExpirationDate>(new GeneratedTicketBarcodeWithExpirationDate(12, 42, time).ToString());
        Assert.Equal((12, 42L, time), (expiring.TicketBarcodeAttractionId, expiring.SequenceNumber, expiring.Date));
        var barcode = new GeneratedTicketBarcodeWithTimeslot(7, 5, time).ToString();
        Assert.StartsWith("70", barcode);
        Assert.Equal(time, GeneratedTicketBarcodeParser.Parse<GeneratedTicketBarcodeWithTimeslot>(barcode).Date);
        // The character at index 10 is raised by one, wrapping 9 to 0, and the rest of the barcode
        // is kept. For example, a 4 becomes a 5.
        var changed = barcode[..10] + (char)('0' + (barcode[10] - '0' + 1) % 10) + barcode[11..];
        // Assert.Throws requires exactly Exception, not a subclass, so the parser has to throw
        // that type itself.
        Assert.Throws<Exception>(() => GeneratedTicketBarcodeParser.Parse(changed));
        Assert.Equal(barcode, Encryption.Decode(Encryption.Encode(barcode)));
    }

    /// <summary>The till's connection to the back office: online.</summary>
    public class Online : DispatchProxy
    {
        /// <summary>
        /// Every member returns Task.FromResult(true), so this proxy fits members that return
        /// Task&lt;bool&gt;.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => Task.FromResult(true);
    }

    /// <summary>A service built with the given parts; any other interface it takes does nothing.</summary>
    static T With<T>(params object[] parts) => (T)typeof(T).GetConstructors()[0].Invoke(typeof(T).GetConstructors()[0].GetParameters()
        .Select(p => parts.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? (p.ParameterType.IsInterface ? typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!
            .MakeGenericMethod(p.ParameterType, typeof(Till.Nothing)).Invoke(null, null) : null)).ToArray());

    /// <summary>A busy indicator that runs what it is given.</summary>
    public class Calls : DispatchProxy
    {
        /// <summary>
        /// A delegate passed as the first argument is invoked with no arguments, and its result is
        /// returned, for example the Task of the work to await. Any other call returns
        /// Till.Nothing's default for the return type.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => args.Length > 0 && args[0] is Delegate call ? call.DynamicInvoke() : Till.Nothing.Default(method.ReturnType);
    }
}
