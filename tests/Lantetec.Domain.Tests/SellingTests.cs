/*
 * Drives the till's sale flow end to end on a till that has been activated and synced, by calling
 * the sale, payment, store, reprint, refund, login and ticket-preview services the way the sale
 * screen would. SyncedTill builds the shared setup that every test starts from. Scan sends
 * barcodes through the barcode processor's chain, and Login signs a user on by PIN. Each test does
 * its work inside pos.Run, then checks the sale objects, the stored ticket records, the printed
 * lines or the text the run returned. The nested pages exist so that navigation has a view to show
 * for the dialogs the flows open, and RecordExtensions turns printed lines and stored records back
 * into text and tickets for the assertions.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Services.SaleServices.BarcodeProcessor;
using Lantetec.Domain.ViewModels;
using Printer;
using Xamarin.Forms;

namespace Lantetec.Domain.Tests;

/// <summary>The till's sale flow on a database synced from the back-office stand-in: the sale services wired as 008 wires them,
/// StoreAndPrintActionHandler and DeviceInfoActionHandler registered on the ActionHandlerManager as 008's App does.</summary>
public class SellingTests
{
    /// <summary>
    /// Barcodes that the synced catalogue knows. The first test shows that Cola resolves to the
    /// line "Cola" at 2.50 with 21 % VAT.
    /// </summary>
    const string Cola = "8710000000010", Coffee = "8710000000011", Soup = "8710000000012"; // the soup goes to the kitchen

    /// <summary>
    /// The steps run in a fixed order: start, activate (which must succeed), schedule the sync,
    /// then run it. The Pos and its handlers are created after the sync, so they resolve their
    /// services against data that is already in place.
    /// </summary>
    internal static async Task<(Till Till, Pos Pos)> SyncedTill()
    {
        var till = await Till.Start();
        Assert.True((await BackOfficeSyncTests.Activate(till)).Success);
        till.ScheduleSync();
        await BackOfficeSyncTests.Sync(till, s => s.Sync());
        var pos = new Pos(till);
        var handlers = pos.Get<IActionHandlerManager>();
        handlers.Register(pos.Get<StoreAndPrintActionHandler>());
        handlers.Register(pos.Get<DeviceInfoActionHandler>());
        return (till, pos);
    }

    /// <summary>
    /// The sale takes its shift, location and device ids from the till's global state, so it
    /// belongs to this till.
    /// </summary>
    static Sale NewSale(Till till) => new(0, 4, "Anna", till.GlobalState.ShiftId, till.GlobalState.LocationId, till.GlobalState.DeviceId, 1, 4);

    /// <summary>A scan as the sale screen hands it on: through the barcode processor's chain (promotion trigger, receipt, boarding pass, order, loyalty card, item).</summary>
    internal static async Task<bool> Scan(Pos pos, Sale sale, string barcode)
    {
        // PrepareChain runs before every Handle so that the chain is built with the current sale
        // view models. An unknown barcode makes Handle return false, as the first test checks.
        var processor = pos.Get<BarcodeProcessorService>();
        processor.PrepareChain(pos.Get<AirportSaleViewModel>(), pos.Get<SaleViewModel>());
        return await processor.Handle(barcode, sale);
    }

    /// <summary>
    /// LoginAsync returns null when the login succeeds. A wrong PIN returns an error text, which
    /// the login test checks starts with "PincodeNotFound".
    /// </summary>
    static async Task Login(Pos pos) => Assert.Null(await pos.Get<LoginService>().LoginAsync("1234"));

    [Fact]
    public async Task ScanningAKnownBarcodeAddsTheItemWithItsSyncedPriceAndVatAndAnUnknownOneAddsNothing()
    {
        var (till, pos) = await SyncedTill();
        // C# disposes using declarations in reverse order, so pos is disposed before the till it
        // wraps.
        await using var _ = till;
        using var __ = pos;
        var sale = NewSale(till);
        // Both flags start at the opposite of the expected result, so the assertions fail if the
        // run never assigns them.
        bool known = false, unknown = true;

        pos.Run(async () =>
        {
            known = await Scan(pos, sale, Cola);
            unknown = await Scan(pos, sale, "4000000000000");
        });

        Assert.True(known);
        Assert.False(unknown);
        var line = Assert.Single(sale.SaleLines);
        // A tuple comparison checks title, quantity, price and VAT rate in one assertion.
        Assert.Equal(("Cola", 1m, 2.50m, 21m), (line.ProductTitle, line.Qty, line.Price, line.VatPerc));
        Assert.Equal(2.50m, sale.TotalAmount);
    }

    [Fact]
    public async Task QuantityPriceDiscountsDeleteRemarkAndReturnChangeTheSale()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var sale = NewSale(till);
        var sales = pos.Get<SaleService>();
        var totals = new List<decimal>();

        // Every total is recorded right after its step, so each assertion entry can be traced to
        // one step. For example, a quantity of 4 at 2.50 gives 10.00, and a price of 2.00 gives
        // 8.00.
        pos.Run(async () =>
        {
            await Scan(pos, sale, Cola);
            await sales.SetQty(sale, 4);
            totals.Add(sale.TotalAmount);
            await sales.ChangePrice(sale, "2.00");
            totals.Add(sale.TotalAmount);
            await sales.PercDiscount(sale, "10");
            totals.Add(sale.TotalAmount);
            await Scan(pos, sale, Coffee);
            await sales.AmountDiscount(sale, "0.20");
            totals.Add(sale.TotalAmount);
            // This deletes whichever line the cart has selected. The later totals show that the
            // coffee line was the one removed.
            await pos.Get<CartService>().DeleteSelectedLine(sale);
            totals.Add(sale.TotalAmount);
            await pos.Get<RemarkService>().SetRemark(sale, "Table 4", new List<string>());
            await pos.Get<ReturnService>().ReturnSaleLine(sale);
            totals.Add(sale.TotalAmount);
        }, "ok");

        Assert.Equal(new[] { 10.00m, 8.00m, 9.00m, 9.00m + 3.00m, 9.00m, -10.00m }, totals); // a line keeps one manual discount: the percentage replaces the price; a returned line counts back, at its price (the engine discounts positive quantities only)
        Assert.Equal("Table 4", sale.Remark);
        Assert.Equal("Cola", Assert.Single(sale.SaleLines).ProductTitle);
    }

    [Fact]
    public async Task CashPaysWithChangeAndACardIsPaidThroughTheSimulatorOrDeclinedLeavingTheSaleOpen()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        // The factory is registered globally on Xamarin.Forms' DependencyService before any
        // payment is made, so a pin-pad payment reaches SimulatorFactory.
        DependencyService.RegisterSingleton<IPinPadFactory>(new SimulatorFactory());
        var payment = pos.Get<PaymentService>();
        var types = PaymentType.GetPaymentTypes();
        // The type name "Simulator" is what ends up as the approved payment's CardName.
        var card = PaymentType.PinPad().With(t => t.Name = "Simulator");
        // The sales are created inside the run, so arrays are used to carry them out to the
        // assertions that follow it.
        var cash = new Sale[2];
        var cards = new Sale[2];
        var results = new List<bool>();

        var output = pos.Run(async () =>
        {
            cash[0] = NewSale(till);
            await Scan(pos, cash[0], Cola);
            // types[0] is used here as cash. Paying 10 against a total of 2.50 leaves 7.50 in
            // change, which is recorded as a payment of -7.50, so TotalPaid stays at 2.50.
            results.Add((await payment.PayAndValidate(cash[0], types[0], types, 10m, cash[0].TotalAmount)).Success);

            cards[0] = NewSale(till);
            await Scan(pos, cards[0], Coffee);
            results.Add((await payment.PayAndValidate(cards[0], card, types, cards[0].TotalAmount, cards[0].TotalAmount)).Success);

            cards[1] = NewSale(till);
            await Scan(pos, cards[1], Coffee);
            // The price is changed to 3.99 before paying, so the card payment is made on that
            // amount. The assertions expect this payment to be declined and the sale to stay
            // unfinished.
            await pos.Get<SaleService>().ChangePrice(cards[1], "3.99");
            results.Add((await payment.PayAndValidate(cards[1], card, types, 3.99m, 3.99m)).Success);
        }, "tap OK");

        Assert.Equal(new[] { true, true, false }, results);
        Assert.Contains("Change: € 7.50", output); // the change to hand back is told
        Assert.Equal((2.50m, -7.50m), (cash[0].TotalPaid, cash[0].Payments.Last().Amount));
        var approved = Assert.Single(cards[0].Payments);
        Assert.Equal((true, "Simulator"), (approved.IsSuccess, approved.CardName));
        Assert.Contains(approved.EftPrintLines.OfType<PrintLineText>(), l => l.Center?.Text == "APPROVED");
        Assert.Equal(0m, cards[1].TotalPaid);
        Assert.False(cards[1].IsFinished);
        Assert.Equal("Declined by the card issuer", Assert.Single(cards[1].Payments).Remark);
    }

    [Fact]
    public async Task APaidSaleIsStoredAndPrintedReprintedOnceAndRefundedByScanningItsReceipt()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        // With this handler registered, the second ReprintLastSale is refused with "Receipt
        // already reprinted!". That is why only two prints contain "Cola".
        pos.Get<IActionHandlerManager>().Register(pos.Get<LimitReprintTo1ActionHandler>());
        ((Alvono.Forms.Services.NavigationService)pos.Get<INavigationService>()).RegisterView<SplitCartPage, ViewModels.Dialogs.SplitCartDialogViewModel>(Alvono.Forms.Enums.RoutingViewTypeEnum.PushModalAsync);
        var records = pos.Get<IPosTicketRecordRepository>();
        var types = PaymentType.GetPaymentTypes();
        var sale = NewSale(till);
        var refundSale = NewSale(till);
        var stored = false;
        string barcode = null;

        var output = pos.Run(async () =>
        {
            await Login(pos);
            await Scan(pos, sale, Cola);
            await Scan(pos, sale, Soup);
            await pos.Get<PaymentService>().PayAndValidate(sale, types[0], types, 7m, 7m);
            stored = await pos.Get<PayService>().StoreAndPrintAsync(sale, false);

            // The barcode is made from the ticket in the stored record, so the sale has to be
            // stored before this step.
            await pos.Get<IPosTicketProcessService>().Process(); // the background job uploads the stored tickets to the back office
            barcode = pos.Get<ITransactionDescriptor>().CreateBarcode(records.GetByGuid(sale.Guid).Ticket());

            await pos.Get<ReprintService>().ReprintLastSale();
            await pos.Get<ReprintService>().ReprintLastSale();

            // The handler is constructed directly, so the refund goes through RefundService
            // without the rest of the scan chain. The refund then appears on SaleViewModel.Sale,
            // not on refundSale.
            Assert.True(await new SaleBarcodeHandler(pos.Get<ILogService>(), pos.Get<ITransactionDescriptor>(), pos.Get<RefundService>(), pos.Get<SaleViewModel>())
                .Handle(barcode, refundSale));
        }, "ok", "ok", "ok", "tap All", "tap OK");

        Assert.True(stored);
        Assert.Equal(sale.Guid, records.GetLastSale().Guid);
        Assert.Equal(2, pos.Printed.Count(lines => lines.Texts().Any(t => t.Contains("Cola")))); // receipt and its one copy
        Assert.Contains("Receipt already reprinted!", output);
        var refund = pos.Get<SaleViewModel>().Sale;
        Assert.True(refund.IsRefund);
        Assert.Equal(sale.Guid, refund.Refund.Guid);
        // Each of the two sold lines, cola and soup, comes back with a quantity of -1.
        Assert.Equal([-1m, -1m], refund.SaleLines.Select(l => l.Qty));
        // cloud mode: the back office hands the uploaded sale to its kitchen screens as an order with the sale's kitchen line only
        using var kitchenScreen = new HttpClient { BaseAddress = new Uri(till.BackOffice.Url) };
        // This device activation returns the ApiToken that the kitchen-screen API reads from the
        // request header.
        kitchenScreen.DefaultRequestHeaders.Add("ApiToken", (string)JsonNode.Parse(await kitchenScreen.GetStringAsync("DeviceActivations/activate/01000006"))["ApiToken"]);
        // The query filters on SaleGuid, because the back office may hold orders from other sales
        // as well.
        var order = Assert.Single(JsonNode.Parse(await kitchenScreen.GetStringAsync("api/kitchenscreens/orders")).AsArray(), o => (Guid)o["SaleGuid"] == sale.Guid);
        var line = Assert.Single(order["OrderLines"].AsArray());
        Assert.Equal(("Tomato soup", 1m), ((string)line["ItemDescription"], (decimal)line["Qty"]));
    }

    [Fact]
    public async Task LoginByPinCashCountAndLogoutAreStoredAsTickets()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var users = pos.Get<LoginService>();
        string wrong = null;
        var counted = false;

        pos.Run(async () =>
        {
            // The wrong PIN is tried first. The expected ticket list has a single SignOn, so the
            // failed attempt stores no ticket.
            wrong = await users.LoginAsync("0000");
            await Login(pos);
            var sale = NewSale(till);
            await Scan(pos, sale, Cola);
            await pos.Get<PaymentService>().PayAndValidate(sale, PaymentType.Cash(), PaymentType.GetPaymentTypes(), 2.50m, 2.50m);
            await pos.Get<PayService>().StoreAndPrintAsync(sale, false);
            await pos.Get<IPosTicketProcessService>().Process();
            // The balance report is stored after Process has run on the sale's ticket. It counts
            // one transaction and 2.50 in cash payments.
            counted = await pos.Get<CashcountService>().StoreBalanceReport(TicketTypeEnum.BalanceCheck, till.GlobalState.LoggedUser, null, null);
            await pos.Get<LogoutService>().LogoutAsync();
        }, "ok");

        Assert.StartsWith("PincodeNotFound", wrong);
        Assert.True(counted);
        Assert.Null(till.GlobalState.LoggedUser);
        var tickets = pos.Get<IPosTicketRecordRepository>().GetAll().Select(r => r.Ticket()).ToList();
        // The tickets are sorted by Created, because GetAll's order is not relied on.
        Assert.Equal(new[] { TicketTypeEnum.SignOn, TicketTypeEnum.Sale, TicketTypeEnum.BalanceCheck, TicketTypeEnum.SignOff },
            tickets.OrderBy(t => t.Created).Select(t => t.TicketTypeEnum));
        var balance = tickets.Single(t => t.TicketTypeEnum == TicketTypeEnum.BalanceCheck).GetFirstOfType<PosTicketBalanceReport>();
        Assert.Equal((1, 2.50m), (balance.TransactionCount, balance.TotalCashPayments));
    }

    [Fact]
    public async Task ATicketPreviewIsStoredAndPrintedForTheItemAndBarcodeChosen()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var navigation = (Alvono.Forms.Services.NavigationService)pos.Get<INavigationService>();
        // Both dialogs that the preview opens need a view to show. The page and the view model are
        // linked only by binding paths.
        navigation.RegisterView<SearchPage, SearchItemDialogViewModel>(Alvono.Forms.Enums.RoutingViewTypeEnum.PushModalAsync);
        navigation.RegisterView<BarcodePage, ViewModels.Dialogs.BarcodeInputDialogViewModel>(Alvono.Forms.Enums.RoutingViewTypeEnum.PushModalAsync);
        // These rows seed item 20 with its variant, ticket memo and price of 12. The preview's
        // search for "museum" finds this item.
        pos.Get<IRepository<ItemVariant>>().Add(new ItemVariant { ItemVariantId = 201, ItemId = 20, Number = 201, Description = "Adult" });
        pos.Get<IRepository<Data.Partial.ItemTicketInfo>>().Add(new Data.Partial.ItemTicketInfo { ItemId = 20, Memo = "Valid today" });
        pos.Get<IItemRepository>().Add(new Data.Partial.Item
        {
            ItemId = 20, Number = "20", Name = "Museum", VatGroupId = 1, ItemType = VeltaZa.Common.Models.VeltaZa.Enums.ItemType.Tourism,
            Status = VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus.Searchable, ItemPrices = [new ItemPrice { ItemPriceId = 200, ItemId = 20, Price = 12m }]
        });

        pos.Run(async () =>
        {
            await Login(pos);
            await pos.Get<TicketPreviewService>().TicketPreviewPrinted();
        }, "type search museum", "pick 0", "tap OK", "type barcode 7012345678", "tap OK");

        var preview = pos.Get<IPosTicketRecordRepository>().GetAll().Select(r => r.Ticket()).Single(t => t.TicketTypeEnum == TicketTypeEnum.TicketPreviewPrinted);
        var line = Assert.Single(preview.GetObjectsOfType<PosTicketItemSale>());
        Assert.Equal(("Museum", "7012345678"), (line.Description, Assert.Single(line.TicketDetails.Barcodes)));
        Assert.Contains(pos.Printed, lines => lines.Texts().Any(t => t.Contains("Museum")));
    }

    [Fact]
    public async Task AReceiptPrintsOnTheNetworkPrinterThatTheDeviceNames()
    {
        var (till, pos) = await SyncedTill();
        await using var _ = till;
        using var __ = pos;
        // A fresh temporary folder for each run keeps this printer's files apart from those of
        // other runs.
        await using var printer = await PrinterServer.Start(Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid().ToString("N")));
        pos.Get<IRepository<Data.Device>>().Add(new Data.Device { Id = 50, Name = "Receipt printer", IpAddress = $"127.0.0.1:{printer.RawPort}" });
        // ExternalPrinterId points the till at device 50, and that device's IpAddress names the
        // printer's raw port.
        till.GlobalState.ExternalPrinterId = 50;
        var sale = NewSale(till);

        pos.Run(async () =>
        {
            await Login(pos);
            await Scan(pos, sale, Cola);
            await pos.Get<PaymentService>().PayAndValidate(sale, PaymentType.Cash(), PaymentType.GetPaymentTypes(), 2.50m, 2.50m);
            await pos.Get<PayService>().StoreAndPrintAsync(sale, false);
        });

        // Printing continues after Run returns, so the loop polls up to 50 times at 100 ms (5
        // seconds) until the printer has received the sequence that the last assertion checks for.
        for (var i = 0; i < 50 && !printer.Received.Contains("\u001dVB"); i++) await Task.Delay(100);
        Assert.Contains("Cola", printer.Received);
        Assert.EndsWith("\u001dVB\u0003", printer.Received); // partial cut after feeding 3 lines
    }

    /// <summary>The item search and the barcode entry as the till shows them (the main POS app's pages are not in this repository).</summary>
    public class SearchPage : ContentPage
    {
        /// <summary>
        /// The binding paths SearchText, Items, SelectedItem and CloseCommand must match the dialog
        /// view model's properties. A renamed property only breaks the binding, so the scripted
        /// steps then fail.
        /// </summary>
        public SearchPage()
        {
            var search = new Entry { Placeholder = "search" };
            search.SetBinding(Entry.TextProperty, "SearchText");
            var items = new ListView();
            items.SetBinding(ItemsView.ItemsSourceProperty, "Items");
            items.SetBinding(ListView.SelectedItemProperty, "SelectedItem");
            // The parameter "true" is passed to CloseCommand, which the dialogs treat as
            // confirming.
            var ok = new Button { Text = "OK", CommandParameter = "true" };
            ok.SetBinding(Button.CommandProperty, "CloseCommand");
            Content = new StackLayout { Children = { search, items, ok } };
        }
    }

    /// <summary>
    /// This page serves both the barcode input dialog and, in TicketingTests, the online order
    /// detail. Each view model only needs an InputText property and a CloseCommand.
    /// </summary>
    public class BarcodePage : ContentPage
    {
        public BarcodePage()
        {
            var barcode = new Entry { Placeholder = "barcode" };
            barcode.SetBinding(Entry.TextProperty, "InputText");
            var ok = new Button { Text = "OK", CommandParameter = "true" };
            ok.SetBinding(Button.CommandProperty, "CloseCommand");
            Content = new StackLayout { Children = { barcode, ok } };
        }
    }

    /// <summary>The refund's choice of lines as the till shows it (the main POS app's page is not in this repository): take all, OK.</summary>
    public class SplitCartPage : ContentPage
    {
        public SplitCartPage()
        {
            // AddAllAmountCommand is bound, which the "tap All" step presses before OK.
            var all = new Button { Text = "All" };
            all.SetBinding(Button.CommandProperty, "AddAllAmountCommand");
            var ok = new Button { Text = "OK", CommandParameter = "true" };
            ok.SetBinding(Button.CommandProperty, "CloseCommand");
            Content = new StackLayout { Children = { all, ok } };
        }
    }

    /// <summary>The pin-pad factory of the device: its one EFT provider is the simulator.</summary>
    class SimulatorFactory : IPinPadFactory
    {
        /// <summary>
        /// Init always reports success, so payment setup goes ahead with no pin pad present.
        /// </summary>
        public bool Init(ILogService logService, IGlobalState globalState, IDialogService dialogService, Alvono.Forms.Localization.ILocalizer localizer) => true;
        public IPinPadService GetPinPadService(string name) => new SimulatorPinPadService(new PinpadSimulator());
        /// <summary>
        /// The request code is ignored. Every lookup returns a new simulator service, whatever name
        /// or code it is given.
        /// </summary>
        public IPinPadService GetPinPadService(int requestCode) => GetPinPadService("");
    }
}

static class RecordExtensions
{
    /// <summary>
    /// Text lines give their non-null left, centre and right parts, column lines give every cell's
    /// text, and any other kind of line gives nothing. Null texts are dropped at the end, so the
    /// assertions can call Contains on each text.
    /// </summary>
    public static IEnumerable<string> Texts(this IEnumerable<PrintLineBase> lines) => lines.SelectMany(l => l switch
    {
        PrintLineText t => new[] { t.Left, t.Center, t.Right }.Where(o => o != null).Select(o => o.Text),
        PrintLineColumns c => c.Columns.SelectMany(col => col.Select(o => o.Text)),
        _ => []
    }).Where(t => t != null);

    /// <summary>
    /// Records store the ticket as JSON, so the ticket is deserialized with Newtonsoft.Json each
    /// time this is called.
    /// </summary>
    public static Alvono.Base.PosTicket.Base.PosTicket Ticket(this PosTicketRecord record) =>
        Newtonsoft.Json.JsonConvert.DeserializeObject<Alvono.Base.PosTicket.Base.PosTicket>(record.SerializedPosTicket);
}
