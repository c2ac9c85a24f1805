/*
 * Pos is a small dependency builder that resolves the till's sale services through a
 * SimpleInjector container and a reflection-based constructor injector. Its data is either
 * temporary SQLite databases or the databases of a given Till. It runs dialog-driven scenarios
 * inside a Xamarin.Forms Application on a text host, with console input scripted in advance.
 * SaleServicesTests seeds a cola item at 2.50, checks how promotions and manual discounts change
 * the totals, and checks restoring a parked sale, including the cases where restore is refused.
 * Test parallelization is off for the assembly, because Run swaps the process-wide console and
 * synchronization context.
 */
using System.Reflection;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Alvono.Forms;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.ViewModels;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using GallaVel.Data;
using GallaVel.Data.Sqlite;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Parking;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Sync;
using Lantetec.Domain.ViewModels;
using SimpleInjector;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lantetec.Domain.Tests;

/// <summary>The sale services wired as 008's DependencyBuilder wires them, on databases in a temporary folder;
/// dialogs through DialogService on the Xamarin stand-in's text host.</summary>
public sealed class Pos : IDependencyBuilder
{
    /// <summary>
    /// A new folder for each Pos, deleted together with its databases in Dispose.
    /// </summary>
    readonly string _folder = Path.Combine(Path.GetTempPath(), "sale-" + Guid.NewGuid().ToString("N"));
    readonly Container _container = new();
    public readonly List<string> Log = new();

    /// <summary>
    /// _services maps interfaces to the implementations that Construct builds instead of the
    /// container, and _instances caches each one it builds, so within one Pos they act as
    /// singletons.
    /// </summary>
    readonly Dictionary<Type, Type> _services = new();
    readonly Dictionary<Type, object> _instances = new();

    // the code pages (1250 for the network printer) that the Windows till has
    static Pos() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

    /// <summary>With a till: on its database synced from the back office, with its global state and back-office client.</summary>
    public Pos(Till till = null)
    {
        Directory.CreateDirectory(_folder);
        // Without a till, the main database is created in the temporary folder and the global
        // state is the GlobalState proxy below. With a till, its database, state and back-office
        // clients are shared, so data synced to the till is visible here.
        if (till == null)
        {
            _container.Register<IDatabaseService>(() => { var db = new MainDatabaseService(_folder); db.InitializeSqlite(); return db; }, Lifestyle.Singleton);
            _container.RegisterInstance(DispatchProxy.Create<IGlobalState, GlobalState>());
        }
        else
        {
            _container.RegisterInstance(till.Get<IDatabaseService>());
            _container.RegisterInstance(till.GlobalState);
            _container.RegisterInstance(till.Get<BosApiService>());
            _container.RegisterInstance(till.Get<ISyncWebApi>());
        }
        // The records database is only created here; it is initialized at the end of the
        // constructor.
        _container.Register<IPosTicketRecordsDatabaseService>(() => new PosTicketRecordsDatabaseService(Path.Combine(_folder, "records")), Lifestyle.Singleton);
        // Open generic registration: every IRepository<T> resolves to a singleton
        // CachedSqliteRepository<T>.
        _container.RegisterSingleton(typeof(IRepository<>), typeof(CachedSqliteRepository<>));
        _container.Register<IItemRepository, ItemRepository>(Lifestyle.Singleton);
        _container.Register<IVatGroupRepository, VatGroupRepository>(Lifestyle.Singleton);
        _container.Register<IPromotionRepository, PromotionRepository>(Lifestyle.Singleton);
        _container.Register<IPosTicketRecordRepository, PosTicketRecordRepository>(Lifestyle.Singleton);
        _container.Register<IParkedOrderRepository, ParkedOrderRepository>(Lifestyle.Singleton);
        // Looks up strings in the test assembly's AppResources for en-US, so dialog text appears
        // in English in the host's output.
        _container.Register<ILocalizer>(() => new Localizer("Lantetec.Domain.Tests.Data.AppResources", typeof(Pos).Assembly, "en-US"), Lifestyle.Singleton);
        // The log proxy appends to Log, the public list a test can inspect.
        _container.Register<ILogService>(() => DispatchProxy.Create<ILogService, LogLines>().With(l => ((LogLines)(object)l).Lines = Log), Lifestyle.Singleton);
        _container.Register<IMainThreadService, MainThreadService>(Lifestyle.Singleton);
        _container.Register<IDialogService, DialogService>(Lifestyle.Singleton);
        // Navigation gets this Pos, so the pages it opens are built through Resolve below.
        _container.Register<INavigationService>(() => new NavigationService(this), Lifestyle.Singleton);
        _container.Register<CommandFactory>(Lifestyle.Singleton);
        _container.Register<IParkingProvider, LocalParkingProvider>(Lifestyle.Singleton);
        _container.Register<ParkingService>(Lifestyle.Singleton);
        _container.Register<IUserRepository, UserRepository>(Lifestyle.Singleton);
        _container.Register<IItemFormSchemaRepository, ItemFormSchemaRepository>(Lifestyle.Singleton);
        _container.Register<IReceiptConfigurationRepository, ReceiptConfigurationRepository>(Lifestyle.Singleton);
        _container.Register<IPosTicketProcessorStateRepository, PosTicketProcessorStateRepository>(Lifestyle.Singleton);
        // the services the sale flow takes by interface, one each, as 008's DependencyBuilder registers them
        foreach (var (service, implementation) in new[]
                 {
                     (typeof(IAddItemToSaleService), typeof(AddItemToSaleService)), (typeof(IUserService), typeof(UserService)),
                     (typeof(IModalPageService), typeof(ModalPageService)), (typeof(IPosTicketStorage), typeof(PosTicketStorageService)),
                     (typeof(ISaleStorageService), typeof(SaleStorageService)), (typeof(ISaleStorage), typeof(SaleStorage)),
                     (typeof(IActionHandlerManager), typeof(ActionHandlerManager)), (typeof(IPrintServiceFactory), typeof(PrintServiceFactory)),
                     (typeof(ITransactionDescriptor), typeof(TransactionDescriptor)), (typeof(IAppMessageService), typeof(AppMessageService)),
                     (typeof(IBusyService), typeof(BusyService)), (typeof(IBusyViewModel), typeof(BusyViewModel)),
                     (typeof(IInvoicePrinterService), typeof(InvoicePrinterService)), (typeof(IUsbDrawerService), typeof(SimpleDrawerService)),
                     (typeof(SaleViewModel), typeof(SaleViewModel)), (typeof(IPosTicketProcessService), typeof(PosTicketProcessService)),
                     (typeof(IExternalPrinterManagerService), typeof(ExternalPrinterManagerService)),
                 })
        {
            // Nothing is built here; each implementation is constructed on its first Resolve and
            // then cached.
            _services[service] = implementation;
        }
        // Both are put in the cache first, because Resolve checks _instances before building.
        // Every path the storage reports is the temporary folder, and the print services are the
        // recording Printer plus a constructed ExternalPrinterService.
        _instances[typeof(IStorageService)] = DispatchProxy.Create<IStorageService, Folders>().With(f => ((Folders)(object)f).Folder = _folder);
        _instances[typeof(IEnumerable<IPrintService>)] = new List<IPrintService> { DispatchProxy.Create<IPrintService, Printer>().With(p => ((Printer)(object)p).Printed = Printed), Get<ExternalPrinterService>() };
        // Resolving the records database here creates and opens it, so it is ready before any test
        // uses it.
        Get<IPosTicketRecordsDatabaseService>().InitializeSqlite("mobile-db-password");
    }

    /// <summary>What the receipt printer got, a list of lines per print.</summary>
    public readonly List<List<PrintLineBase>> Printed = new();
    /// <summary>Instances a test hands in (a service on a stand-in, a platform service), found before the container's.</summary>
    public readonly Dictionary<Type, object> Instances = new();

    public T Get<T>() where T : class => (T)Resolve(typeof(T));
    public void Use<T>(T instance) => Instances[typeof(T)] = instance;
    /// <summary>
    /// Looks in this order: Instances from Use, the container, the cache, _services (built once and
    /// cached), any other interface as a cached Till.Nothing proxy, and finally any concrete type,
    /// constructed again on every call. For example, Get&lt;SaleViewModel&gt;() misses Instances
    /// and the container, finds SaleViewModel in _services, and builds it with each constructor
    /// parameter resolved the same way.
    /// </summary>
    public object Resolve(Type type)
    {
        if (Instances.TryGetValue(type, out var instance)) return instance;
        // A null registration lets the lookup fall through to the maps below.
        var registration = _container.GetRegistration(type);
        if (registration != null) return registration.GetInstance();
        if (_instances.TryGetValue(type, out var cached)) return cached;
        if (_services.TryGetValue(type, out var implementation)) return _instances[type] = Construct(implementation);
        // Reflection picks the DispatchProxy.Create overload with two type parameters and no
        // arguments, and closes it over the interface and Till.Nothing.
        if (type.IsInterface) return _instances[type] = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!.MakeGenericMethod(type, typeof(Till.Nothing)).Invoke(null, null);
        return Construct(type);
    }

    object Construct(Type type)
    {
        // Takes the first constructor that reflection returns and resolves each of its parameters
        // through Resolve, so each one can come from Instances, the container or another
        // constructed service.
        var ctor = type.GetConstructors()[0];
        return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
    }
    /// <summary>
    /// The IDependencyBuilder members: both resolve methods call Get, and Register does nothing,
    /// since Resolve finds everything without it.
    /// </summary>
    public T Resolve<T>() where T : class => Get<T>();
    public T ResolveSafe<T>() where T : class => Get<T>();
    public void Register<T>() where T : class { }

    public void Dispose()
    {
        // Both databases are de-initialized before the folder holding their files is deleted.
        Get<IDatabaseService>().DeInitializeSqlite();
        Get<IPosTicketRecordsDatabaseService>().DeInitializeSqlite();
        Directory.Delete(_folder, true);
    }

    /// <summary>Runs a scenario on the text host, whose input answers the dialogs; returns what the host showed.</summary>
    public string Run(Func<Task> scenario, params string[] input)
    {
        var app = new TestApp(scenario);
        // Console input and output and the synchronization context are process-wide, so they are
        // saved here and put back in finally, even if the host throws.
        var (stdin, stdout, context) = (Console.In, Console.Out, SynchronizationContext.Current);
        var output = new StringWriter();
        // Joins the input entries with newlines and ends them with one, so each entry answers one
        // ReadLine.
        Console.SetIn(new InputUntilDone(string.Join("\n", input) + "\n", app));
        Console.SetOut(output);
        try { TextHost.Run(app); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); SynchronizationContext.SetSynchronizationContext(context); }
        // A scenario exception is thrown again, with everything the host printed as its message.
        if (app.Error != null) throw new Exception(output.ToString(), app.Error);
        // Done stays false if the host returned before the scenario finished.
        Assert.True(app.Done, output.ToString());
        return output.ToString();
    }

    /// <summary>The input lines, then the end of input once the scenario is over (a card payment waits on its terminal meanwhile).</summary>
    class InputUntilDone(string text, TestApp app) : StringReader(text)
    {
        public override string ReadLine()
        {
            var line = base.ReadLine();
            // Once the input lines run out, waits up to 60 seconds for the scenario to finish or
            // fail, then returns null.
            if (line == null) SpinWait.SpinUntil(() => app.Done || app.Error != null, 60000);
            return line;
        }
    }

    class TestApp : Application
    {
        readonly Func<Task> _scenario;
        public Exception Error;
        public bool Done;
        /// <summary>
        /// Loads the application resources from the embedded App.xaml, then sets a plain page as
        /// MainPage so the host has a page to show.
        /// </summary>
        public TestApp(Func<Task> scenario)
        {
            _scenario = scenario;
            using var reader = new StreamReader(typeof(TestApp).Assembly.GetManifestResourceStream("App.xaml"));
            this.LoadFromXaml(reader.ReadToEnd());
            MainPage = new ContentPage { Content = new Label { Text = "sale" } };
        }
        /// <summary>
        /// Nothing awaits OnStart, so exceptions are caught here and kept in Error; Done is set
        /// only when the scenario runs to the end.
        /// </summary>
        protected override async void OnStart()
        {
            try { await _scenario(); Done = true; }
            catch (Exception e) { Error = e; }
        }
    }

    /// <summary>The device's global state: company 1, location 1.</summary>
    public class GlobalState : DispatchProxy
    {
        /// <summary>
        /// CompanyId and LocationId return 1. Other members returning a value type return that
        /// type's default, and void or reference-type members return null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name is "get_CompanyId" or "get_LocationId" ? 1 : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    /// <summary>The device's storage: every folder it names is the till's temporary folder.</summary>
    public class Folders : DispatchProxy
    {
        public string Folder;
        /// <summary>
        /// Every member returning a string gives the temporary folder; every other member returns
        /// Till.Nothing's default for its return type.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.ReturnType == typeof(string) ? Folder : Till.Nothing.Default(method.ReturnType);
    }

    /// <summary>The receipt printer: keeps the lines of each print.</summary>
    public class Printer : DispatchProxy
    {
        public List<List<PrintLineBase>> Printed;
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Records only PrintLines, whose first argument is the list of lines for one print;
            // every call returns null.
            if (method.Name == nameof(IPrintService.PrintLines)) Printed.Add((List<PrintLineBase>)args[0]);
            return null;
        }
    }

    /// <summary>Log that keeps the message of each call.</summary>
    public class LogLines : DispatchProxy
    {
        public List<string> Lines;
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Keeps only the string and Exception arguments, joined after the method name; nothing
            // is kept while Lines is null.
            Lines?.Add(method.Name + ": " + string.Join(" ", args.Where(a => a is string or Exception)));
            return null;
        }
    }
}

static class Extensions
{
    /// <summary>
    /// Runs the action on the value and returns the same value, so a proxy can be set up inside a
    /// single expression.
    /// </summary>
    public static T With<T>(this T @this, Action<T> action) { action(@this); return @this; }
}

public class SaleServicesTests
{
    /// <summary>
    /// A promotion active since yesterday with one list, whose only detail targets item 10, the
    /// seeded cola; any triggers passed in are attached to it.
    /// </summary>
    static Promotion Promotion(long id, BenefitType type, decimal amount, params PromotionTrigger[] triggers) => new()
    {
        PromotionId = id, Name = "P" + id, PromotionType = 1, IsActive = true, Start = DateTime.Today.AddDays(-1),
        BenefitType = type, BenefitAmount = amount, ItemCount = 1, PromotionTriggers = triggers.ToList(),
        PromotionsLists = [new PromotionList { PromotionId = id, ListId = id, PromotionDetails = [new PromotionDetail { ListId = id, DetailId = id, ItemId = 10 }] }]
    };

    /// <summary>
    /// Cola is item 10, barcode 871, price 2.50, in VAT group H at 21%; the rate starts a year ago,
    /// so it is in force today.
    /// </summary>
    static void SeedCola(Pos pos)
    {
        pos.Get<IVatGroupRepository>().Add(new VatGroup { VatGroupId = 1, Number = "H" });
        pos.Get<IRepository<VatRate>>().Add(new VatRate { VatGroupId = 1, Percentage = 21m, StartDate = DateTime.Today.AddYears(-1) });
        pos.Get<IItemRepository>().Add(new Item
        {
            ItemId = 10, Number = "10", Name = "Cola", VatGroupId = 1, AllowDiscount = true, Status = VeltaZa.Common.Models.VeltaZa.Enums.ItemStatus.Searchable,
            ItemPrices = [new ItemPrice { ItemId = 10, Barcode = "871", Price = 2.50m }]
        });
    }

    /// <summary>A sale with the item of barcode 871 as the scan finds it (ItemRepository, then 001's line creation).</summary>
    static Sale ColaSale(Pos pos, decimal qty)
    {
        // Finds the item and its price by barcode 871, as a scan does, then adds a line with that
        // price passed as the manual price and the given quantity.
        var (item, price) = pos.Get<IItemRepository>().GetItemByBarcode("871", 1, null, false);
        var sale = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        sale.AddSaleLine(SaleLineCreateService.CreateSaleLine(item.ToDomain(), 0, 1, false, null, null, barcode: "871", manualPrice: price.ToDomain(), qty: qty));
        return sale;
    }

    [Fact]
    public void PromotionsFromTheDatabaseAndManualDiscountsChangeTheTotals()
    {
        using var pos = new Pos();
        SeedCola(pos);
        var ticketOnly = ColaSale(pos, 2);
        // Two colas make 5.00, and with no promotions the 0.50 ticket discount brings the total to
        // 4.50.
        DiscountEngineService.AddManualTicketDiscount(ticketOnly, BenefitTypes.Amount, 0.50m);
        DiscountEngineService.ApplyDiscounts(ticketOnly, null, null);
        Assert.Equal(4.50m, ticketOnly.TotalAmount);

        var repository = pos.Get<IPromotionRepository>();
        repository.Add(Promotion(1, BenefitType.Perc, 10));
        repository.Add(Promotion(2, BenefitType.Amount, 1, new PromotionTrigger { PromotionTriggerId = 1, PromotionId = 2, Barcode = "99*", TriggerType = TriggerType.BarcodePattern }));
        var promotions = repository.GetAll().Select(p => p.ToDomain()).ToList();
        var sale = ColaSale(pos, 2);
        // No discount has been applied yet, so two colas at 2.50 total 5.00.
        Assert.Equal(5.00m, sale.TotalAmount);
        DiscountEngineService.ApplyDiscounts(sale, promotions, null);
        // Without its trigger only the 10% promotion applies: 5.00 less 0.50 gives 4.50, and
        // promotion 2 needs a barcode that matches 99*.
        Assert.Equal(4.50m, sale.TotalAmount);

        // a scanned barcode matching a promotion's trigger pattern makes that promotion count
        Assert.True(DiscountEngineService.IsBarcodePromotionTrigger("9912", promotions));
        Assert.False(DiscountEngineService.IsBarcodePromotionTrigger("871", promotions));
        DiscountEngineService.AddBarcodeTrigger(sale, "9912");
        DiscountEngineService.ApplyDiscounts(sale, promotions, null);
        // With the trigger added both promotions apply, taking 1.25 in all off the 5.00.
        Assert.Equal(3.75m, sale.TotalAmount);

        sale.SelectedSaleLine = sale.SaleLines[0];
        // Puts a 50% manual discount on the selected first line; applied together with the
        // promotions, it leaves a total of 2.50.
        DiscountEngineService.AddManualDiscount(sale, BenefitTypes.Perc, 50);
        DiscountEngineService.ApplyDiscounts(sale, promotions, null);
        Assert.Equal(2.50m, sale.TotalAmount);
    }

    [Fact]
    public void ParkedSaleIsRestoredWithItsLinesAndRefusedWhenASaleIsInProgressOrNothingIsParked()
    {
        using var pos = new Pos();
        var parking = pos.Get<ParkingService>();
        var records = pos.Get<IPosTicketRecordRepository>();
        var parked = new Sale(0, 5, "Anna", 1, 1, 3, 20, 55);
        parked.SaleLines.Add(new SaleLine { ProductTitle = "Soup", Price = 4m, Qty = 2 });
        parked.SaleLines.Add(new SaleLine { ProductTitle = "Bread", Price = 1m, Qty = 1 });
        // Converted once with both lines and given type ItemEdit; it is added to the records only
        // inside the scenario, after the first restore has found nothing.
        var ticket = SaleConverter.ConvertSaleToPosTicket(parked, 1).With(t => t.TicketTypeEnum = TicketTypeEnum.ItemEdit);
        Sale restored = null, busy = null, none = null;

        SeedCola(pos);
        // The three restores run in order on the host, and each input line answers one dialog. The
        // two ok entries dismiss the two refusal messages, and the tap entry picks the parked sale
        // by its creation time, first item and total, 9.00 (2 × 4 + 1).
        var output = pos.Run(async () =>
        {
            none = await parking.Restore(null);
            records.AddPosTicket(ticket, Guid.Empty);
            // A sale that already has a cola line counts as in progress, so the restore is refused
            // and returns null.
            busy = await parking.Restore(ColaSale(pos, 1));
            // An empty sale lets the restore go on to the list of parked sales.
            restored = await parking.Restore(new Sale(0, 5, "Anna", 1, 1, 3, 20, 55));
        }, "ok", "ok", $"tap {parked.Created:HH:mm} Soup 9.00");

        Assert.Contains("No parked sales", output);
        Assert.Contains("A sale is in progress", output);
        Assert.Null(none);
        Assert.Null(busy);
        Assert.Equal(parked.Guid, restored.Guid);
        // The restored sale keeps the parked guid and both lines with their quantities, and
        // Restored is set on it.
        Assert.True(restored.Restored);
        Assert.Equal(new[] { ("Soup", 2m), ("Bread", 1m) }, restored.SaleLines.Select(l => (l.ProductTitle, l.Qty)));
    }
}
