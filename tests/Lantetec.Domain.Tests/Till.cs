using System.Reflection;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using BackOffice;
using GallaVel.Data;
using GallaVel.Data.Sqlite;
using Lantetec.Domain.FenritixExportHandlers;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Parking;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Domain.Sync;
using SimpleInjector;
using Lantetec.Domain.Interfaces.FenritixExportHandlers;

namespace Lantetec.Domain.Tests;

/// <summary>
/// A till wired as 008's DependencyBuilder wires the back-office part of 007, on a fresh database in a temporary folder,
/// pointed at the back-office stand-in on 127.0.0.1. Platform and UI services that sync never reaches are empty proxies.
/// </summary>
public sealed class Till : IAsyncDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "till-" + Guid.NewGuid().ToString("N"));
    public BackOfficeServer BackOffice { get; private set; }
    public IGlobalState GlobalState { get; } = DispatchProxy.Create<IGlobalState, GlobalStateValues>();
    readonly Container _container = new();

    public static async Task<Till> Start(string seedFile = null, Action<Container, string> register = null)
    {
        var till = new Till(register) { BackOffice = await BackOfficeServer.Start(0, seedFile) };
        till.GlobalState.WebUrl = till.BackOffice.Url;
        till.GlobalState.IsEnabled = true;
        return till;
    }

    Till(Action<Container, string> register)
    {
        Directory.CreateDirectory(Folder);
        var c = _container;
        c.Options.AllowOverridingRegistrations = true; // a test may register real services over the empty ones
        foreach (var type in new[] { typeof(IAppInfo), typeof(INavigationService), typeof(IDialogService), typeof(ILogService), typeof(ILocalizer),
                     typeof(ISaleStorage), typeof(ISalePageSettings), typeof(IParkingProvider),
                     typeof(IPosTicketProcessService), typeof(IFenritixExportHubService), typeof(ITicketBarcodeRangeService), typeof(ITransactionProcessService),
                     typeof(IKitchenScreenService), typeof(ITransactionCleanupService) })
        {
            c.RegisterInstance(type, typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!
                .MakeGenericMethod(type, typeof(Nothing)).Invoke(null, null)!);
        }
        c.RegisterInstance(GlobalState);
        c.RegisterInstance<IGlobalStateConfig>(DispatchProxy.Create<IGlobalStateConfig, Config>());
        c.RegisterInstance<IMainThreadService>(new InlineMainThread());
        c.Register<IDatabaseService>(() =>
        {
            var service = new MainDatabaseService(Folder);
            service.InitializeSqlite();
            return service;
        }, Lifestyle.Singleton);
        c.RegisterSingleton(typeof(IRepository<>), typeof(CachedSqliteRepository<>));
        c.Register<IUserRepository, UserRepository>(Lifestyle.Singleton);
        c.Register<IItemRepository, ItemRepository>(Lifestyle.Singleton);
        c.Register<IVatGroupRepository, VatGroupRepository>(Lifestyle.Singleton);
        c.Register<IItemGroupRepository, ItemGroupRepository>(Lifestyle.Singleton);
        c.Register<IItemSubGroupRepository, ItemSubGroupRepository>(Lifestyle.Singleton);
        c.Register<IPromotionRepository, PromotionRepository>(Lifestyle.Singleton);
        c.Register<ILocationGroupRepository, LocationGroupRepository>(Lifestyle.Singleton);
        c.Register<IImportedSettingItemRepository, ImportedSettingItemRepository>(Lifestyle.Singleton);
        c.Register<IItemFormSchemaRepository, ItemFormSchemaRepository>(Lifestyle.Singleton);
        c.Register<IItemTagRepository, ItemTagRepository>(Lifestyle.Singleton);
        c.Register<IReceiptConfigurationRepository, ReceiptConfigurationRepository>(Lifestyle.Singleton);
        c.Register<NetworkService>(Lifestyle.Singleton);
        c.Register<CommandFactory>(Lifestyle.Singleton);
        c.Register<HttpManagerInterceptor>(Lifestyle.Singleton);
        c.Register<BosApiService>(Lifestyle.Singleton);
        c.Register<ISyncWebApi, SyncWebApi>(Lifestyle.Singleton);
        c.Register<IFenritixExportService, FenritixExportService>(Lifestyle.Singleton);
        c.Register<SynchronizeServiceTask>(Lifestyle.Singleton);
        c.Register<IBackgroundJobManager, BackgroundJobManager>(Lifestyle.Singleton);
        c.Register<BaseBackgroundTask<LocationChangedEventArgs>, NoLocation>(Lifestyle.Singleton);
        c.Register<SyncService>(Lifestyle.Singleton);
        c.Register<IFloorImportHandler, FloorImportHandler>(Lifestyle.Singleton);
        c.Register<IDeviceImportHandler, DeviceImportHandler>(Lifestyle.Singleton);
        c.Register<IUserImportHandler, UserImportHandler>(Lifestyle.Singleton);
        c.Register<IItemGroupImportHandler, ItemGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IItemSubGroupImportHandler, ItemSubGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IItemBrandImportHandler, ItemBrandImportHandler>(Lifestyle.Singleton);
        c.Register<IItemTagImportHandler, ItemTagImportHandler>(Lifestyle.Singleton);
        c.Register<IVatGroupImportHandler, VatGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IItemImportHandler, ItemImportHandler>(Lifestyle.Singleton);
        c.Register<ILocationImportHandler, LocationImportHandler>(Lifestyle.Singleton);
        c.Register<IImportedSettingItemImportHandler, ImportedSettingItemImportHandler>(Lifestyle.Singleton);
        c.Register<IDeviceMenuConfigurationImportHandler, DeviceMenuConfigurationImportHandler>(Lifestyle.Singleton);
        c.Register<IPromotionSettingImportHandler, PromotionSettingImportHandler>(Lifestyle.Singleton);
        c.Register<IPromotionImportHandler, PromotionImportHandler>(Lifestyle.Singleton);
        c.Register<IReceiptConfigurationImportHandler, ReceiptConfigurationImportHandler>(Lifestyle.Singleton);
        c.Register<IItemFormSchemaImportHandler, ItemFormSchemaImportHandler>(Lifestyle.Singleton);
        c.Register<ICurrencyImportHandler, CurrencyImportHandler>(Lifestyle.Singleton);
        c.Register<IVmrGroupImportHandler, VmrGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IVmrRateImportHandler, VmrRateImportHandler>(Lifestyle.Singleton);
        c.Register<IPriceLineImportHandler, PriceLineImportHandler>(Lifestyle.Singleton);
        c.Register<IAirportImportHandler, AirportImportHandler>(Lifestyle.Singleton);
        c.Register<IFlightImportHandler, FlightImportHandler>(Lifestyle.Singleton);
        c.Register<ILocationGroupImportHandler, LocationGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IPackageDepositImportHandler, PackageDepositImportHandler>(Lifestyle.Singleton);
        c.Register<ICardSchemaImportHandler, CardSchemaImportHandler>(Lifestyle.Singleton);
        c.Register<IAgeGroupImportHandler, AgeGroupImportHandler>(Lifestyle.Singleton);
        c.Register<IPaymentTypeImportHandler, PaymentTypeImportHandler>(Lifestyle.Singleton);
        c.Register<ParkingService>(Lifestyle.Singleton);
        c.Register<IOrderImportHandler, OrderImportHandler>(Lifestyle.Singleton);
        register?.Invoke(c, Folder);
    }

    public T Get<T>() where T : class => _container.GetInstance<T>();

    /// <summary>The app's start schedules the sync task as the job that SyncService starts and triggers.</summary>
    public void ScheduleSync() =>
        Get<IBackgroundJobManager>().ScheduleAsyncJob(nameof(SynchronizeServiceTask), () => Get<SynchronizeServiceTask>().Start(), start: false);

    public async ValueTask DisposeAsync()
    {
        Get<IBackgroundJobManager>().Dispose();
        Get<IDatabaseService>().DeInitializeSqlite();
        await BackOffice.DisposeAsync();
        Directory.Delete(Folder, true);
    }

    /// <summary>A service that sync does not reach: every call does nothing and answers the type's default (as the master till's).</summary>
    public class Nothing : global::Till.MasterTill.Nothing { }

    /// <summary>The device's global state: properties keep what is set (read-only ones through <see cref="Set"/>); the token as the device keeps it
    /// (GetApiToken/SetApiToken); ticket and order numbers count up.</summary>
    public class GlobalStateValues : DispatchProxy
    {
        readonly Dictionary<string, object> _values = new();
        EventHandler<Lantetec.Domain.Models.SyncProgress> _synchronizationStateChanged;

        public void Set(string name, object value) => _values[name] = value;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name.StartsWith("get_") || method.Name.StartsWith("set_") ? method.Name[4..] : method.Name;
            switch (method.Name) // the sync's progress, to those who follow it
            {
                case "add_SynchronizationStateChanged": _synchronizationStateChanged += (EventHandler<Lantetec.Domain.Models.SyncProgress>)args[0]; return null;
                case "remove_SynchronizationStateChanged": _synchronizationStateChanged -= (EventHandler<Lantetec.Domain.Models.SyncProgress>)args[0]; return null;
                case nameof(IGlobalState.RaiseSynchronizationStateChanged): _synchronizationStateChanged?.Invoke(this, (Lantetec.Domain.Models.SyncProgress)args[0]); return null;
            }
            if (method.Name.StartsWith("set_") || method.Name == nameof(IGlobalState.SetApiToken))
            {
                _values[name.Replace("Set", "")] = args[0];
                return method.Name.StartsWith("set_") ? null : Task.CompletedTask;
            }
            if (method.Name == nameof(IGlobalState.GetApiToken))
            {
                return Task.FromResult((string)_values.GetValueOrDefault("ApiToken"));
            }
            if (method.Name is nameof(IGlobalState.GetNextTicketNumber) or nameof(IGlobalState.GetNextOrderNumber))
            {
                return _values[name] = (int)_values.GetValueOrDefault(name, 0) + 1;
            }
            if (method.Name == "get_LoggedUsers" && !_values.ContainsKey(name))
            {
                _values[name] = new List<Data.User>();
            }
            return method.Name.StartsWith("get_") && _values.TryGetValue(name, out var value) ? value : Nothing.Default(method.ReturnType);
        }
    }

    /// <summary>The embedded configuration's defaults: the feed is read in pages of two records.</summary>
    public class Config : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args) => (string)args[0] == "BatchSize" ? 2 : args[1];
    }

    class NoLocation(ILogService log, IMainThreadService mainThread) : BaseBackgroundTask<LocationChangedEventArgs>(log, mainThread)
    {
        public override Task DoWork() => Task.CompletedTask;
        public override Task DoFinish() => Task.CompletedTask;
    }

    class InlineMainThread : IMainThreadService
    {
        public void BeginInvokeOnMainThread(Action action) => action();
        public Task BeginInvokeOnMainThreadAsync(Func<Task> function) => function();
        public Task InvokeOnMainThreadActionAsync(Action action) { action(); return Task.CompletedTask; }
        public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function) => function();
        public Task InvokeOnMainThreadAsync(Func<Task> function) => function();
    }
}
