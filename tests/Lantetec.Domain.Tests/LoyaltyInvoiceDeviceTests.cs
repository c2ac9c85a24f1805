/*
 * Tests that drive the POS domain's loyalty, invoice, airport, scale, ticket, cash drawer and
 * country services through a Pos container, some against local back office, Piggy and printer
 * servers. NewState must run first in each test: it builds an IGlobalState over a dictionary,
 * registers it, and registers a do-nothing proxy for each service that payment reaches but these
 * tests do not use. ItemSale seeds a VAT group, a VAT rate and an item, then returns a one-line
 * Sale built from a barcode lookup. Tests then register their own instances and resolve services
 * through pos.Get. pos.Run executes the async work with scripted answers and returns the output
 * that assertions search for message keys.
 */
using System.Reflection;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket;
using Alvono.Forms.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Services;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Flights;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Services.SaleServices.BarcodeProcessor;
using Lantetec.Domain.Sync;
using Lantetec.Domain.ViewModels;
using Piggy;
using Printer;
using Scale;
using Alvono.SaleModel.DiscountEngine;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Xamarin.Forms;

namespace Lantetec.Domain.Tests;

public class LoyaltyInvoiceDeviceTests
{
    /// <summary>A service that keeps what it is given: a property's value (get-only ones too, through Values), a method's first argument under the method's name.</summary>
    public class State : DispatchProxy
    {
        /// <summary>
        /// Keyed by property name without its get_ or set_ prefix, or by method name. Seeding an
        /// entry before any call lets a get-only property return a preset value.
        /// </summary>
        public readonly Dictionary<string, object> Values = new();
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // For example "get_LocationId" and "set_LocationId" both map to "LocationId", while a
            // method such as "OpenPdfAsync" keeps its name.
            var name = method.Name.StartsWith("get_") || method.Name.StartsWith("set_") ? method.Name[4..] : method.Name;
            // Every call except a getter overwrites the entry with its first argument, or with
            // null when there is none. Setters therefore store the value, and methods record the
            // argument of their latest call, which the PDF test reads back.
            if (!method.Name.StartsWith("get_")) Values[name] = args.FirstOrDefault();
            // Getters with no entry, and all calls that are not getters, return whatever
            // Till.Nothing.Default gives for the declared return type.
            return method.Name.StartsWith("get_") && Values.TryGetValue(name, out var value) ? value : Till.Nothing.Default(method.ReturnType);
        }
    }

    /// <summary>
    /// The proxy object is both a T and a State, so the cast through object reaches Values on it.
    /// DispatchProxy.Create throws unless T is an interface.
    /// </summary>
    static T Keeping<T>(params (string Name, object Value)[] values) where T : class
    {
        var service = DispatchProxy.Create<T, State>();
        foreach (var (name, value) in values) ((State)(object)service).Values[name] = value;
        return service;
    }

    static IGlobalState NewState(Pos pos, params (string Name, object Value)[] values)
    {
        // Caller entries follow the defaults and are written in order, so a caller entry with the
        // same name overwrites the default.
        var state = Keeping<IGlobalState>([("LocationId", 1), ("Location", new Location { Id = 1, Number = 1 }), ("LoggedUser", new User { Id = 4, Name = "Anna", Number = 4 }), .. values]);
        // Registered before anything is resolved, so every service built afterwards gets this
        // state.
        pos.Instances[typeof(IGlobalState)] = state;
        // the services a sale's payment reaches that these jobs do not use
        foreach (var type in new[]
        {
            typeof(ISecondDeviceService), typeof(IBusyService), typeof(IAddItemToSaleService), typeof(IPosTicketStorage), typeof(ISaleStorageService), typeof(ISyncWebApi),
            typeof(IPosTicketProcessService), typeof(IItemFormSchemaRepository), typeof(IUsbDrawerService), typeof(IUsbService), typeof(ICashDrawerService), typeof(IAppMessageService), typeof(IPrintServiceFactory), typeof(ICapacityService),
        })
        {
            // Create<T, TProxy> takes two type parameters and no ordinary ones, which is what the
            // generic arity 2 and Type.EmptyTypes select. MakeGenericMethod binds it for each
            // interface, because the types are only known at run time.
            pos.Instances[type] = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!.MakeGenericMethod(type, typeof(Till.Nothing)).Invoke(null, null);
        }
        return state;
    }

    static Sale ItemSale(Pos pos, int itemId, string title, decimal price, bool earnPoints = false, ItemTicketInfo ticketInfo = null)
    {
        // The VAT group takes the item's id, so every seeded item gets its own group. The 21% rate
        // starts a year back, so today falls inside it.
        pos.Get<IVatGroupRepository>().Add(new VatGroup { VatGroupId = itemId, Number = "H" + itemId });
        pos.Get<IRepository<VatRate>>().Add(new VatRate { VatGroupId = itemId, Percentage = 21m, StartDate = DateTime.Today.AddYears(-1) });
        pos.Get<IItemRepository>().Add(new Item
        {
            ItemId = itemId, Number = itemId.ToString(), Name = title, Description = title, VatGroupId = itemId, EarnLoyaltyPoints = earnPoints, ItemTicketInfo = ticketInfo,
            Status = ItemStatus.Searchable, ItemPrices = [new ItemPrice { ItemId = itemId, Barcode = "B" + itemId, Price = price }]
        });
        // The item is looked up by its "B" + id barcode, as a scan would do, giving the item and
        // the price row that matched.
        var (item, itemPrice) = pos.Get<IItemRepository>().GetItemByBarcode("B" + itemId, 1, null, false);
        var sale = new Sale(0, 4, "Anna", 1, 1, 3, 1, 4);
        // The matched price becomes the manual price, with quantity 1, so the sale always holds
        // exactly one line.
        sale.AddSaleLine(SaleLineCreateService.CreateSaleLine(item.ToDomain(), 0, 1, false, null, null, barcode: "B" + itemId, manualPrice: itemPrice.ToDomain(), qty: 1));
        return sale;
    }

    [Fact]
    public async Task ABackOfficeLoyaltyCardScannedInASaleShowsItsPointsEarnsOnTheItemsAndPaysWithPoints()
    {
        await using var till = await Till.Start();
        var activation = await BackOfficeSyncTests.Activate(till);
        Assert.True(activation.Success, activation.ErrorMessage);
        using var pos = new Pos();
        NewState(pos);
        // The card lookup and the points payment go through the activated till's back office
        // client.
        pos.Instances[typeof(BosApiService)] = till.Get<BosApiService>();
        // With EarnRatio 2 the 2.50 item earns 5 points. With BurnRatio 0.1, 25 burned points come
        // to the 2.50 paid.
        pos.Get<IRepository<CardSchema>>().Add(new CardSchema { SchemaId = 1, Name = "Stamps", PointsName = "stamps", EarnRatio = 2m, BurnRatio = 0.1m });
        // earnPoints is set so the line counts toward EarnedPoints.
        var sale = ItemSale(pos, 10, "Cola", 2.50m, earnPoints: true);
        var handler = new LoyaltyCardBarcodeHandler(pos.Get<ILogService>(), pos.Get<IDialogService>(), pos.Get<Alvono.Forms.Localization.ILocalizer>(),
            pos.Get<IRepository<CardSchema>>(), pos.Get<CustomerService>(), pos.Get<LoyaltyService>());
        var loyalty = new PaymentType { Id = 9, Name = "Points", PaymentTypeCategory = PaymentTypeCategory.Loyalty };

        // A separate fresh sale is used, so the unknown barcode leaves the sale under test
        // untouched.
        Assert.False(await handler.Handle("LOY9999", new Sale(0, 4, "Anna", 1, 1, 3, 1, 4))); // no card: handed on down the chain
        Assert.True(await handler.Handle("LOY0001", sale));
        // The 50 points and the customer name come from the back office card. "Stamps" shows that
        // schema 1 was matched.
        Assert.Equal(("LOY0001", 50m, "Stamps", "Eva de Vries", 5m), (sale.Card.Barcode, sale.Card.Points, sale.Card.SchemaName, sale.Customer.Name, sale.Card.EarnedPoints));

        var paid = await pos.Get<Services.SaleServices.PaymentService>().PayAndValidate(sale, loyalty, [loyalty], 2.50m, 2.50m, toBurn: 25m);
        Assert.True(paid.Success);
        // Burning 25 of the card's 50 points leaves 25 on the back office.
        Assert.Equal(25m, till.BackOffice.LoyaltyPoints("LOY0001"));
        Assert.Equal(25m, sale.Payments.Single().BurnedPoints);
    }

    [Fact]
    public async Task APiggyCardScannedInASaleShowsItsCreditsAndARewardItsCreditsReachGoesOnTheSale()
    {
        await using var piggy = await PiggyServer.Start(0, "piggy-token");
        using var pos = new Pos();
        // The Piggy address and token are read from the global state.
        NewState(pos, ("PiggyUrl", piggy.Url), ("PiggyToken", "piggy-token"));
        var sale = new Sale(0, 4, "Anna", 1, 1, 3, 1, 4);

        Assert.False(await pos.Get<PiggyLoyaltyCardBarcodeHandler>().Handle("PIG9999", sale));
        Assert.True(await pos.Get<PiggyLoyaltyCardBarcodeHandler>().Handle("PIG0001", sale));
        Assert.Equal(("Piggy: eva@example.com", "Credits: 120"), (sale.PosLoyaltyCard.CardName, sale.PosLoyaltyCard.ReceiptText1));

        // The first call taps Lunch for two and dismisses the error with "ok". The second call
        // taps Free coffee.
        var output = pos.Run(async () =>
        {
            await pos.Get<PiggyService>().SelectPiggyRewardAsync(sale); // 500 credits: not enough
            await pos.Get<PiggyService>().SelectPiggyRewardAsync(sale);
        }, "tap Lunch for two", "ok", "tap Free coffee");

        Assert.Contains("InsufficientCredits", output);
        // The chosen reward's id and a package indicator trigger carrying its barcode both end up
        // on the sale.
        Assert.Equal("r-1", sale.PiggyRewardId);
        Assert.Equal("PIGGY-COFFEE", sale.Triggers.Single(t => t.TriggerType == TriggerTypes.PackageIndicator).Barcode);
        Assert.EndsWith("Reward: Free coffee", sale.PosLoyaltyCard.ReceiptText1);
    }

    [Fact]
    public void PayingAnInvoiceMakesALockedSaleOfTheInvoiceItemAtTheAmountEntered()
    {
        using var pos = new Pos();
        NewState(pos);
        // The item is priced at 0 because the amount comes from the form. The returned sale is not
        // used; only the stored item matters.
        ItemSale(pos, 20, "Invoice", 0m);
        pos.Get<IRepository<ItemSubGroup>>().Add(new ItemSubGroup { ItemSubGroupId = 2, Number = 2, Name = "Invoices" });
        // The item is reread and updated so that it sits in subgroup 2.
        var item = pos.Get<IItemRepository>().Get(20);
        item.ItemSubGroupId = 2;
        pos.Get<IItemRepository>().Update(item);
        pos.Instances[typeof(IUserRepository)] = pos.Get<GallaVel.Data.UserRepository>();
        pos.Instances[typeof(IGlobalStateConfig)] = DispatchProxy.Create<IGlobalStateConfig, Till.Config>();
        pos.Instances[typeof(IModalPageService)] = pos.Get<ModalPageService>();
        // These replace the registrations NewState made. IAddItemToSaleService in particular was a
        // do-nothing proxy there, and it must now really add the line.
        pos.Instances[typeof(IAddItemToSaleService)] = pos.Get<AddItemToSaleService>();
        Sale invoiceSale = null;
        // the form's page is the main POS app's: a bare page here, the form filled in through its view model
        ((NavigationService)pos.Get<INavigationService>()).RegisterView(typeof(ContentPage), typeof(ItemFormFieldsDialogViewModel), RoutingViewTypeEnum.None);

        var output = pos.Run(async () =>
        {
            // Not awaited yet: the call pushes its form modally and waits, so the test fills the
            // form in before awaiting the result.
            var paying = pos.Get<InvoiceService>().InvoicePayment(new Sale(0, 4, "Anna", 1, 1, 3, 1, 4));
            var form = (ItemFormFieldsDialogViewModel)Application.Current.MainPage.Navigation.ModalStack.Last().BindingContext;
            // Items[0] holds the invoice number and Items[1] the amount, as the final assertion
            // confirms.
            form.Items[0].Value = "INV-42";
            form.Items[1].Value = "120.50";
            // Closing with true is what lets the pending InvoicePayment finish.
            form.CloseCommand.Execute(true);
            invoiceSale = await paying;
        });

        Assert.True(invoiceSale.Locked, output);
        Assert.Equal(("INV-42", 120.50m), (invoiceSale.InvoiceNumber, invoiceSale.TotalAmount));
    }

    [Fact]
    public async Task AnInvoiceIsDownloadedFromTheBackOfficeAsAPdfAndOpened()
    {
        await using var till = await Till.Start();
        Assert.True((await BackOfficeSyncTests.Activate(till)).Success);
        using var pos = new Pos();
        NewState(pos);
        // A unique folder keeps parallel runs from sharing invoice files.
        var folder = Path.Combine(Path.GetTempPath(), "docs-" + Guid.NewGuid().ToString("N"));
        // The platform proxy records the path passed to OpenPdfAsync.
        var platform = Keeping<IPlatformFeatures>();
        pos.Instances[typeof(IPlatformFeatures)] = platform;
        pos.Instances[typeof(IStorageService)] = Keeping<IStorageService>(("MyDocumentsPath", folder));
        pos.Instances[typeof(BosApiService)] = till.Get<BosApiService>();
        var sale = ItemSale(pos, 10, "Cola", 2.50m);
        // Device number 3 and order number 77 produce the file name SaleInvoice_3-77.pdf.
        sale.DeviceNumber = 3;
        sale.DeviceOrderNumber = 77;
        bool printed = false;

        // the viewer takes a second: the answers before the question only ask for the commands
        var output = pos.Run(async () => printed = await pos.Get<InvoicePaymentService>().OpenInvoiceAsync(sale), "yes", "yes", "yes", "yes", "yes");

        var pdf = File.ReadAllText(Path.Combine(folder, "Invoices", "SaleInvoice_3-77.pdf"));
        Assert.Equal(Path.Combine(folder, "Invoices", "SaleInvoice_3-77.pdf"), ((State)(object)platform).Values["OpenPdfAsync"]);
        Assert.StartsWith("%PDF", pdf);
        // In a PDF content stream, Tj draws a string and T* moves to the next line, so the item
        // line and the total sit on consecutive lines.
        Assert.Contains("(1 x Cola  2.50) Tj T* (Total 2.50)", pdf);
        Assert.True(printed, output);
        // Reached only when every assertion passes, so a failing run leaves the folder behind.
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task AnInvoiceIsPrintedOnTheInvoicePrinterOfTheLocationAndNotWithoutOne()
    {
        await using var printer = await PrinterServer.Start(Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid().ToString("N")), invoicePort: 9800);
        using var pos = new Pos();
        // DeviceNumber is stored as a long. With location number 1 it yields the ShopPosId "1/3".
        NewState(pos, ("CompanyName", "Demo Shop"), ("DeviceNumber", 3L));
        var sale = ItemSale(pos, 10, "Cola", 2.50m);
        var results = new List<bool>();

        var output = pos.Run(async () =>
        {
            // No invoice printer exists yet, so this call returns false and shows
            // InvoicePrintingNoDevice, dismissed by "ok".
            results.Add(await pos.Get<InvoicePrinterService>().PrintInvoice(sale));
            // An invoice printer on location 1 at the loopback address, where the printer server
            // listens on its invoice port.
            pos.Get<IRepository<Data.Device>>().Add(new Data.Device { Id = 8, Name = "Invoices", Type = DeviceTypeEnum.InvoicePrinter, LocationId = 1, IpAddress = "127.0.0.1" });
            results.Add(await pos.Get<InvoicePrinterService>().PrintInvoice(sale));
        }, "ok");

        Assert.Equal([false, true], results);
        Assert.Contains("InvoicePrintingNoDevice", output);
        var invoice = printer.Invoices.Single();
        Assert.Equal(("Demo Shop", "1/3", "Cola", 2.50m), ((string)invoice["CompanyName"], (string)invoice["ShopPosId"], (string)invoice["InvoiceLines"][0]["Description1"], (decimal)invoice["InvoiceLines"][0]["TotalPrice"]));
        // Only the second call reached the printer, so exactly one invoice file exists.
        Assert.Single(Directory.GetFiles(printer.Folder, "invoice-*.json"));
    }

    [Fact]
    public void ABoardingPassScannedOnTheAirportScreenGivesItsFlightAndAFlightNumberEnteredByHandIsLookedUp()
    {
        using var pos = new Pos();
        // AMS is the departure for flights entered by hand.
        NewState(pos, ("AirportCode", "AMS"));
        pos.Get<IRepository<Airport>>().Add(new Airport { Id = 1, AirportCode = "LHR", AirportName = "London Heathrow" });
        pos.Get<IRepository<Airport>>().Add(new Airport { Id = 2, AirportCode = "CDG", AirportName = "Paris", EuIndicator = true });
        pos.Get<IRepository<Flight>>().Add(new Flight { Id = 1, FlightPrefix = "AF", FlightNumber = 1241, DestinationCode = "CDG", GateNumber = "7", EuIndicator = true, Route = "AMS CDG" });
        var saleViewModel = new SaleViewModel { IsAirportVisible = true };
        pos.Instances[typeof(SaleViewModel)] = saleViewModel;
        var flights = new List<PosTicketFlightInfo>();
        var codes = new List<EnterFlightResultCode?>();

        pos.Run(async () =>
        {
            var airport = pos.Get<AirportSaleViewModel>();
            // Runs once for each finished flight entry. The JFK scan adds nothing, so exactly two
            // flights are collected.
            airport.AddAirportFinishedAction(ok => flights.Add(airport.Result));
            var scanner = new AirportSaleBarcodeHandler(pos.Get<ILogService>(), saleViewModel, airport);
            // IATA BCBP: one leg AMS to LHR with KL 1001 on day 100, seat 012A; then one to JFK, no known airport
            await scanner.Handle("M1DOE/JOHN            EABC123 AMSLHRKL 1001 100Y012A0001 100", null);
            await scanner.Handle("M1DOE/JOHN            EABC123 AMSJFKKL 0641 100Y012A0001 100", null);
            // Taken after the JFK scan, whose destination is no known airport, so the code is
            // Invalid.
            codes.Add(airport.Code);
            // "af 1241" is found in lower case, giving null. "AF 1999" is well formed but absent,
            // giving Unknown. "AF12X" is malformed, giving Invalid.
            foreach (var entered in new[] { "af 1241", "AF 1999", "AF12X" })
            {
                airport.FlightNumber = entered;
                airport.LoadTicketInfoCommand.Execute(null);
                codes.Add(airport.Code);
            }
        });

        // LHR has no EuIndicator, so the scanned flight is not EU.
        Assert.Equal(("KL", "1001", "AMS", "LHR", false, true), (flights[0].FlightPrefix, flights[0].FlightNumber, flights[0].DepartureCode, flights[0].DestinationCode, flights[0].IsEu, flights[0].Scanned));
        Assert.Equal(("AF", "1241", "CDG", "7", true, true), (flights[1].FlightPrefix, flights[1].FlightNumber, flights[1].DestinationCode, flights[1].GateNumber, flights[1].IsEu, flights[1].Entered));
        Assert.Equal(2, flights.Count);
        Assert.Equal([EnterFlightResultCode.Invalid, null, EnterFlightResultCode.Unknown, EnterFlightResultCode.Invalid], codes);
    }

    [Fact]
    public async Task TheScaleIsAskedForTheWeightOnItsPlate()
    {
        var scale = new ScaleDevice();
        scale.Load(1.25m);
        Assert.Equal(1.250m, await new BrutoScaleService().GetWeight(scale));
        // A negative load is passed through as it is.
        scale.Load(-0.4m);
        Assert.Equal(-0.400m, await new BrutoScaleService().GetWeight(scale));
        // With no scale the weight is null.
        Assert.Null(await new BrutoScaleService().GetWeight(null));
    }

    [Fact]
    public async Task EventTicketsOfASaleArePrintedOnTheBocaPrinterWithTheirItemAndBarcode()
    {
        await using var printer = await PrinterServer.Start(Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid().ToString("N")));
        using var pos = new Pos();
        NewState(pos);
        pos.Instances[typeof(IFileStorage)] = Keeping<IFileStorage>();
        pos.Instances[typeof(IStorageService)] = Keeping<IStorageService>();
        // The port is part of IpAddress here, unlike the invoice printer.
        pos.Get<IRepository<Data.Device>>().Add(new Data.Device { Id = 9, Name = "Tickets", Type = DeviceTypeEnum.TicketPrinter, LocationId = 1, IpAddress = $"127.0.0.1:{printer.RawPort}" });
        var sale = ItemSale(pos, 30, "Museum entrance", 12.50m, ticketInfo: new ItemTicketInfo { ItemId = 30, PrintTicket = PrintTicket.GeneratedBarcode, KioskMemo = "Hall 2" });
        // A quantity of 2 with two barcodes gives one ticket per barcode.
        sale.SaleLines[0].Qty = 2;
        sale.SaleLines[0].TicketDetails = new PosTicketTicketDetails { Barcodes = ["TIX0001", "TIX0002"] };

        pos.Get<BocaPrinterService>().PrintTickets(SaleConverter.ConvertSaleToPosTicket(sale, 1));

        // PrintTickets is not awaited, so the test polls for up to 100 × 50 ms, five seconds,
        // until the last ticket arrives.
        for (var i = 0; i < 100 && !printer.Received.Contains("Ticket 2 of 2"); i++) await Task.Delay(50);
        var printed = printer.Received;
        Assert.Contains("Museum entrance", printed);
        Assert.Contains("TIX0001", printed);
        Assert.Contains("TIX0002", printed);
        Assert.Contains("Ticket 2 of 2", printed);
    }

    [Fact]
    public void AnEventTicketOnTheReceiptPrinterWrapsItsMemoAtTheWidthOfALine()
    {
        using var pos = new Pos();
        NewState(pos);
        pos.Instances[typeof(IStorageService)] = Keeping<IStorageService>();
        var sale = ItemSale(pos, 30, "Museum entrance", 12.50m);
        // The 34-character memo does not fit on one line.
        sale.SaleLines[0].TicketDetails = new PosTicketTicketDetails { Barcodes = ["TIX0001"], KioskMemo = "Hall 2, first floor, take the lift" };

        var texts = pos.Get<TicketFormatService>().FormatTicket(SaleConverter.ConvertSaleToPosTicket(sale, 1)).OfType<Alvono.Base.PrintObjects.PrintLineText>().Select(l => l.Center?.Text);

        // The wrap falls at a word boundary: "take the" ends the 29-character first line and
        // "lift" moves to the next. Both lines are taken from the first centred text starting with
        // "Hall".
        Assert.Equal(["Hall 2, first floor, take the", "lift"], texts.SkipWhile(t => t?.StartsWith("Hall") != true).Take(2));
    }

    /// <summary>A cash drawer on a serial port: keeps what is written to it.</summary>
    sealed class SerialDrawer : IUsbService, IUsbDevice
    {
        /// <summary>
        /// Each Write call on this device appends one entry.
        /// </summary>
        public readonly List<string> Written = new();
        public string Name { get; set; } = "COM3";
        /// <summary>
        /// Only the configured name, "COM3" by default, finds the device.
        /// </summary>
        public IUsbDevice GetUsbDevice(string name) => name == Name ? this : null;
        public Task<IList<IUsbDevice>> GetUsbDevices() => Task.FromResult<IList<IUsbDevice>>([this]);
        public void Open(int baudRate, int bits) { }
        public void PermissionGranted() { }
        public void Write(string data) => Written.Add(data);
        /// <summary>
        /// Writing through the service is routed to the device, so it also lands in Written.
        /// </summary>
        public void Write(IUsbDevice device, string data) => device.Write(data);
        public string Read() => null;
        public string Read(IUsbDevice device) => device.Read();
        public void Dispose() { }
    }

    [Fact]
    public async Task WithTheCashDrawerFeatureOffTheDrawerOnTheSerialPortOpens()
    {
        using var pos = new Pos();
        // The drawer feature is off and the drawer device name matches SerialDrawer's Name.
        NewState(pos, ("IsCashDrawerEnabled", false), ("DrawerDeviceName", "COM3"));
        var drawer = new SerialDrawer();
        pos.Instances[typeof(IUsbService)] = drawer;
        pos.Instances[typeof(IUsbDrawerService)] = new SimpleDrawerService();

        Assert.True(await pos.Get<DrawerService>().OpenDrawer(false));
        // Exactly one string reached the port.
        Assert.Equal(["\u001Bp\u0000\u0019\u00FA"], drawer.Written);
    }

    [Fact]
    public async Task TheCountriesComeFromTheListTheDomainShips()
    {
        var countries = (await new CountryService().GetCountriesAsync()).ToList();
        Assert.Equal("Netherlands (NL)", countries.Single(c => c.Code == "NL").ToString());
        // The list is checked for size as well as for one known entry.
        Assert.True(countries.Count > 200);
    }
}
