/*
 * Drives the till's view models through their commands and checks what they leave behind: in the
 * sale, the global state, the repositories, the back office or the files written. Most tests take
 * a synced till and a Pos from SellingTests.SyncedTill and dispose both at the end. Work that
 * raises dialogs runs inside pos.Run, with the inputs for those dialogs passed as trailing
 * strings. Commands start their work without awaiting it, so Until polls for the result before the
 * asserts run. Some services are replaced by DispatchProxy classes: Till.GlobalStateValues,
 * Till.Nothing, TextImage and LogToFile.
 */
using System.Globalization;
using System.Reflection;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.ViewModels;
using Tickethub;

namespace Lantetec.Domain.Tests;

/// <summary>The till's screens at the view-model level (the main POS app's pages are not in this repository): each job through the
/// view model's commands, on a till synced from the back-office stand-in.</summary>
public class ViewModelTests
{
    /// <summary>Waits for what a command started (commands run their work without being awaited).</summary>
    static async Task Until(Func<bool> done, Pos pos = null)
    {
        // The loop polls up to 400 times at 25 ms each, about ten seconds in all, and stops early
        // once the condition holds.
        for (var i = 0; i < 400 && !done(); i++)
        {
            await Task.Delay(25);
        }
        // The check runs once more after the loop, so a timeout fails here. When a Pos is given,
        // the failure message is its log, which shows what the till did while it was waited for.
        Assert.True(done(), pos == null ? "" : string.Join("\n", pos.Log));
    }

    [Fact]
    public async Task AnItemFoundByItsNameIsChosenAndAddedToTheSale()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var sale = new Sale(0, 4, "Anna", 1, till.GlobalState.LocationId, till.GlobalState.DeviceId, 1, 4);

        pos.Run(async () =>
        {
            var search = pos.Get<SearchItemViewModel>();
            await search.InitializeAsync(); // shows the favourites (none)
            await Until(() => pos.Log.Any(l => l.Contains("FillStockInfo")), pos); // the back office keeps no stock: none shown
            search.SearchText = "col"; // three letters search
            // Of the synced items only Cola matches "col", so exactly one result means the search
            // has finished.
            await Until(() => search.Items.Count == 1, pos);
            // OkCommand with the chosen item fills search.Result, and its SaleItem is what the
            // next line adds to the sale.
            search.OkCommand.Execute(search.Items[0]);
            await pos.Get<IAddItemToSaleService>().AddItemToSale(search.Result.SaleItem, sale, null);
        }, "show", "show", "show");

        // Both values go into one tuple, so a failure shows the title and the total together.
        Assert.Equal(("Cola", 2.50m), (Assert.Single(sale.SaleLines).ProductTitle, sale.TotalAmount));
    }

    [Fact]
    public async Task ACustomerIsSearchedInTheBackOfficeAndPicked()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var search = pos.Get<SearchCustomerViewModel>();

        pos.Run(async () =>
        {
            search.SearchText = "catering";
            search.SearchCommand.Execute(null);
            // Items can still be null before the search returns; the null-conditional comparison
            // is then false, so the wait goes on instead of throwing.
            await Until(() => search.Items?.Count > 0);
            search.OkCommand.Execute(search.Items[0]);
        });

        Assert.Equal(("C-101", "Jansen Catering"), (search.Result.Customer.Number, search.Result.Customer.Name));
        Assert.True(search.DialogResultSuccess);
    }

    [Fact]
    public async Task AnOnlineOrderIsFoundByItsBarcodeAndSelected()
    {
        using var pos = new Pos();
        await using var hub = await TickethubServer.Start();
        // The proxy keeps only the three properties set on the next line; every other property
        // reads as its type's default.
        var state = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        (state.CapacityServiceUrl, state.DeviceName, state.CompanyBusinessId) = (hub.Url, "POS-1", "1");
        // The online-order service is replaced before the view model is taken from pos, so the
        // view model is built with the service that talks to the Tickethub server.
        pos.Use<IOnlineOrderService>(new TickethubOnlineOrderService(pos.Get<ILogService>(), new TickethubWebservice(state, pos.Get<ILogService>()), state));
        var select = pos.Get<SelectOnlineOrderViewModel>();

        pos.Run(async () =>
        {
            select.SearchText = "9001000009001";
            select.SearchCommand.Execute(null);
            await Until(() => select.SearchResult.Count == 1);
            select.SelectedOnlineOrder = select.SearchResult[0];
        });

        // Asterisks are removed from the title, so the comparison does not depend on them.
        Assert.Equal(("Order - Webshop", "WEB-9001"), (select.SelectedOnlineOrder.OrderTitle.Replace("*", ""), select.SelectedOnlineOrder.OrderReference));
    }

    [Fact]
    public async Task TheNotesOfACashCountAreEnteredOneByOneAndAddUp()
    {
        using var pos = new Pos();
        var spec = pos.Get<SpecificationCurrencyEurViewModel>();
        // The euro notes are 10 and 5, and USD is the only foreign currency.
        spec.Result.EurList.ReplaceRange([new QuantityItem { Name = "10" }, new QuantityItem { Name = "5" }]);
        spec.Result.CurrencyList.ReplaceRange([new QuantityItem { Name = "USD" }]);

        await spec.InitializeAsync();
        // With the euro list active, Items[0] is the 10 note.
        spec.SelectedItem = spec.Items[0]; // the note tapped
        spec.NumericKeyPadText = "3";
        spec.AddQuantityActionCommand.Execute(null);
        spec.NumericKeyPadText = "2";
        spec.AddQuantityActionCommand.Execute(null);
        // This switches the active list to the foreign currencies, so the next Items[0] is USD.
        spec.SetCurrencyListActiveActionCommand.Execute(null);
        spec.SelectedItem = spec.Items[0];
        // Under the test's starting culture, "12.5" reads as twelve and a half.
        spec.NumericKeyPadText = "12.5";
        spec.AddQuantityActionCommand.Execute(null);

        // The asserted 40 is 3 × 10 plus 2 × 5. So the first entry went to the 10 note and the
        // second entry to the 5 note.
        Assert.Equal(40m, spec.Result.EurList.Sum(i => i.Quantity * i.UnitValue));
        Assert.Equal(12.5m, spec.Result.CurrencyList.Single().Quantity);

        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("nl-NL");    // a Dutch till types a decimal comma
        spec.SelectedItem = spec.Items[0];
        spec.NumericKeyPadText = "7,5";
        spec.AddQuantityActionCommand.Execute(null);
        // The culture is put back before the assert, so later code on this thread does not parse
        // with a decimal comma.
        CultureInfo.CurrentCulture = culture;
        // The result is 7.5, not 12.5 + 7.5, so a new entry on the currency replaces its quantity.
        Assert.Equal(7.5m, spec.Result.CurrencyList.Single().Quantity);
    }

    [Fact]
    public async Task ClockingInAndOutStoresTimeRegistrationTickets()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        // The view model is built by hand with a dialog service whose calls do nothing, so
        // clocking in and out never waits on a dialog.
        var clock = new TimeRegistrationViewModel(pos.Get<ILocalizer>(), DispatchProxy.Create<IDialogService, Till.Nothing>(), till.GlobalState, pos.Get<IPosTicketStorage>());
        // 1234 is the PIN that signs Anna on; the login test below relies on the same PIN.
        clock.User = pos.Get<IUserRepository>().Login("1234");
        var records = pos.Get<IPosTicketRecordRepository>();

        pos.Run(async () =>
        {
            await clock.InitializeAsync();
            clock.Options[0].Command.Execute(null);
            await Until(() => records.GetAll().Count == 1, pos);
            clock.Options[1].Command.Execute(null);
            await Until(() => records.GetAll().Count == 2, pos);
        }, "show", "show", "show", "show", "show");

        var tickets = records.GetAll().Select(r => r.Ticket()).OrderBy(t => t.Created).ToList();
        Assert.Equal(new[] { TicketTypeEnum.TimeClockIn, TicketTypeEnum.TimeClockOut }, tickets.Select(t => t.TicketTypeEnum));
        Assert.Equal(("Anna", PosTicketTimeClock.ClockTypes.ClockOut), (tickets[1].UserName, tickets[1].GetFirstOfType<PosTicketTimeClock>().ClockType));
        Assert.Equal(2, clock.Options.Count); // Anna may not take breaks
    }

    [Fact]
    public async Task TheDatabaseIsUploadedToTheBackOfficeInChunks()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var upload = pos.Get<UploadDatabaseViewModel>();
        var database = (MainDatabaseService)till.Get<IDatabaseService>();
        // The upload reads its bytes from a backup of the till's main database.
        upload.BackupFunc = () => database.Backup(pos.Get<ILogService>());
        upload.ChunkSize = 65536;
        byte[] sent = null;

        pos.Run(async () =>
        {
            await upload.InitializeAsync();
            await Until(() => upload.Result, pos);
        });

        Assert.True(upload.Result, string.Join("\n", pos.Log));
        var received = Assert.Single(Directory.GetFiles(till.BackOffice.UploadFolder));
        // The file name begins with the company and device ids.
        Assert.StartsWith("1_3_", Path.GetFileName(received)); // company 1, device 3
        sent = File.ReadAllBytes(received);
        Assert.True(upload.Chunks > 1);
        Assert.Equal(upload.DatabaseSize, sent.Length);
        // The first 15 bytes of any SQLite database file are this header, so the bytes received
        // start a whole database file.
        Assert.Equal("SQLite format 3", System.Text.Encoding.ASCII.GetString(sent, 0, 15));
    }

    [Fact]
    public async Task TheSynchronizationScreenSyncsAndShowsItsProgress()
    {
        // The Config proxy replaces the configuration, so BatchSize reads as 2 and the feed comes
        // in small pages.
        await using var till = await Till.Start(register: (c, _) => c.RegisterInstance<IGlobalStateConfig>(DispatchProxy.Create<IGlobalStateConfig, Till.Config>()));
        // Activation has to succeed before the screen can sync.
        Assert.True((await BackOfficeSyncTests.Activate(till)).Success);
        // Calls to the navigation service do nothing.
        var sync = new SynchronizationViewModel(till.GlobalState, till.Get<IGlobalStateConfig>(), DispatchProxy.Create<INavigationService, Till.Nothing>(), till.Get<SyncService>()); // no screen to go back from
        var progress = new List<int>();
        // Every change of ProgressPercentage is recorded, so the test can count the steps and see
        // the last value.
        sync.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(SynchronizationViewModel.ProgressPercentage)) progress.Add(sync.ProgressPercentage); };

        await sync.InitializeAsync();
        // The wait ends only when all 30 records are synced and the screen has stopped
        // synchronizing. At two records a page that is 15 pages, so progress changes more than
        // twice and ends at 100.
        await Until(() => till.GlobalState.LastSyncId == 30 && !sync.IsSynchronizing);

        Assert.Equal(30, sync.TotalRecords);
        Assert.Equal(100, progress.Last());
        Assert.True(progress.Count > 2); // the feed comes in pages of two records
        // The Cola barcode is found after the sync, so the feed's items were imported.
        Assert.Equal("Cola", till.Get<IItemRepository>().GetItemByBarcode("8710000000010", 1, null, false).Item1.Name);
    }

    [Fact]
    public async Task TheReceiptOfTheLastSaleIsPreviewedAsAnImage()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var sale = new Sale(1, 4, "Anna", 1, till.GlobalState.LocationId, till.GlobalState.DeviceId, 1, 4);
        pos.Use(DispatchProxy.Create<IPrintConverter, TextImage>());
        pos.Use<IPrintServiceFactory>(pos.Get<PrintServiceFactory>());
        var preview = pos.Get<ReceiptPreviewViewModel>();

        pos.Run(async () =>
        {
            // Cola is looked up by its barcode and added to the sale as a domain item.
            await pos.Get<IAddItemToSaleService>().AddItemToSale(pos.Get<IItemRepository>().GetItemByBarcode("8710000000010", 1, null, false).Item1.ToDomain(), sale, "8710000000010");
            preview.Sale = sale;
            await preview.InitializeAsync();
        });

        Assert.Contains(preview.PrintLines.Texts(), t => t.Contains("Cola"));
        Assert.Contains("Cola", System.Text.Encoding.UTF8.GetString(preview.ReceiptImage));
    }

    [Fact]
    public async Task TheLoginDialogSignsOnByPinAndTellsAWrongOne()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        var login = pos.Get<LoginViewModel>();
        string wrong = null;

        pos.Run(async () =>
        {
            await login.InitializeAsync();
            login.PinCode = "0000";
            login.LoginCommand.Execute(null);
            await Until(() => !string.IsNullOrEmpty(login.Message));
            wrong = login.Message;
            login.PinCode = "1234";
            login.LoginCommand.Execute(null);
            // On a successful login the message is cleared to an empty string.
            await Until(() => login.Message == string.Empty);
        });

        Assert.StartsWith("PincodeNotFound", wrong);
        Assert.Equal("Anna", till.GlobalState.LoggedUser.Name);
        Assert.True(login.DialogResultSuccess);
    }

    [Fact]
    public async Task TheTillMovesToAnotherLocationOfTheCompanyOnlyWhileTheSaleIsEmpty()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;
        // A second location of company 1 gives the till somewhere to move to.
        pos.Get<IRepository<Location>>().Add(new Location { Id = 2, Number = 2, Name = "Station square", CompanyId = 1 });
        var locations = pos.Get<LocationService>();
        var moved = new List<bool>();
        var sale = new Sale(1, 4, "Anna", 1, till.GlobalState.LocationId, till.GlobalState.DeviceId, 1, 4);

        // The dialogs' text is captured in output. The last input picks location 2, which the
        // asserts find in the global state.
        var output = pos.Run(async () =>
        {
            await SellingTests.Scan(pos, sale, "8710000000010");
            moved.Add(await locations.ChangeLocation()); // the sale has a line
            await pos.Get<CartService>().DeleteSelectedLine(sale);
            moved.Add(await locations.ChangeLocation()); // the line is gone
        }, "ok", "ok", "tap 2 Station square");

        // The move is refused while the sale has a line, and allowed once the line is deleted.
        Assert.Equal(new[] { false, true }, moved);
        Assert.Contains("ChangeLocationNotAllowed", output);
        Assert.Equal((2, "Station square"), (till.GlobalState.LocationId, till.GlobalState.LocationName));
    }

    [Fact]
    public async Task TheLogServiceWritesItsFileWhileTheSeqServerDoesNotAnswer()
    {
        var folder = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
        // LogUrl points at port 9 on the loopback address, where the test expects no server to
        // answer.
        var state = DispatchProxy.Create<IGlobalState, Till.GlobalStateValues>();
        (state.LogUrl, state.DeviceName) = ("http://127.0.0.1:9", "Till 1");
        // The LogToFile proxy turns on writing to a file and leaves every other setting at the
        // default passed in.
        var config = DispatchProxy.Create<IGlobalStateConfig, LogToFile>();
        // The storage proxy's folder is set to a Logs subfolder of the temporary folder, where the
        // log file is written.
        var storage = DispatchProxy.Create<IStorageService, Pos.Folders>().With(f => ((Pos.Folders)(object)f).Folder = Path.Combine(folder, "Logs"));
        var log = new LogService(state, DispatchProxy.Create<IAppInfo, Till.Nothing>(), config, storage);

        log.Initialize("test");
        log.Information<ViewModelTests>("sale 42 stored");
        // Closing and flushing Serilog's static logger writes out buffered events before the files
        // are read.
        await Serilog.Log.CloseAndFlushAsync();

        var text = string.Join("\n", Directory.GetFiles(folder, "*.txt", SearchOption.AllDirectories).Select(File.ReadAllText));
        // The folder is deleted before the asserts, so it is removed even when one of them fails.
        Directory.Delete(folder, true);
        Assert.Contains("[Information]", text);
        Assert.Contains("sale 42 stored", text);
    }

    [Fact]
    public async Task TheSyncImportsThePaymentTypes()
    {
        var (till, pos) = await SellingTests.SyncedTill();
        await using var _ = till;
        using var __ = pos;

        // Sorting by Id makes the order match the expected array.
        var types = till.Get<IRepository<DbPaymentType>>().GetAll().OrderBy(t => t.Id).ToList();

        // Cash opens the drawer and card does not.
        Assert.Equal(new[] { ("Cash", Alvono.Base.Base.Enums.PaymentTypeCategory.Cash, true), ("Card", Alvono.Base.Base.Enums.PaymentTypeCategory.Eft, false) }, types.Select(t => (t.Name, t.Category, t.OpenDrawer)));
    }

    /// <summary>The platform's print converter (003's, on UWP): the lines' texts as the image's bytes.</summary>
    public class TextImage : DispatchProxy
    {
        /// <summary>
        /// Every call is answered the same way. The first argument is taken as the list of print
        /// lines, and their texts are joined with newlines and returned as UTF-8 bytes.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => System.Text.Encoding.UTF8.GetBytes(string.Join("\n", ((List<PrintLineBase>)args[0]).Texts()));
    }

    /// <summary>The configuration's defaults, with the log written to a file.</summary>
    public class LogToFile : DispatchProxy
    {
        /// <summary>
        /// The first argument is the setting's name and the second its default. Only "LogToFile"
        /// answers true; every other setting gets its default back.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => (string)args[0] == "LogToFile" ? true : args[1];
    }
}
