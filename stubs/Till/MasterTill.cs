// Stand-in for the master till: the main POS program (its App and its /api controller) is not in this repository. This one
// activates itself at the back office with its own activation code, syncs the master data into its own database, and
// starts 007's PosWebServer on the address it is given (port 8088, as the callers fix it) with PosTicketController, which
// hands each posticket/* route to the project's services. Run:
//   dotnet run --project stubs/Till -- <ip, e.g. 127.0.0.2> <back-office url> <activation code> [data folder]
using System.Reflection;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using GallaVel.Data;
using GallaVel.Data.Sqlite;
using GallaVel.Data.TicketStorage;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.FenritixExportHandlers;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Parking;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Domain.Sync;
using Lantetec.Domain.WebServers;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Services;
using SimpleInjector;

namespace Till;

public sealed class MasterTill : IDisposable
{
    readonly Container _container = new();
    TillWebServer _server;

    public IGlobalState GlobalState { get; } = DispatchProxy.Create<IGlobalState, GlobalStateValues>();
    public string Url { get; private set; }

    public T Get<T>() where T : class => _container.GetInstance<T>();

    public static async Task<MasterTill> Start(string address, string backOfficeUrl, string activationCode, string folder)
    {
        var till = new MasterTill(folder);
        till.GlobalState.WebUrl = backOfficeUrl;
        till.GlobalState.IsEnabled = true;
        var registration = await till.Get<ISyncWebApi>().RegisterDevice(new RegisterDeviceRequest { Code = activationCode });
        if (!registration.Success)
            throw new InvalidOperationException("Activation failed: " + registration.ErrorMessage);
        await till.GlobalState.FillGlobalStateAsync(registration);
        var synced = await till.Get<SynchronizeServiceTask>().Start();
        if (!synced.Success)
            throw new InvalidOperationException("Sync failed: " + synced.Message);
        till.Url = $"http://{address}:8088";
        till._server = new TillWebServer(till.Url, till.Get<IWebSocketService>(), till.Get<NetworkService>());
        till._server.Start(() => till.Get<PosTicketController>(), till.Get<ILogService>());
        return till;
    }

    MasterTill(string folder)
    {
        Directory.CreateDirectory(folder);
        var c = _container;
        (c.Options.ResolveUnregisteredConcreteTypes, c.Options.DefaultLifestyle) = (true, Lifestyle.Singleton);
        foreach (var type in new[] { typeof(IAppInfo), typeof(INavigationService), typeof(IDialogService), typeof(ILocalizer),
                     typeof(ISaleStorage), typeof(ISalePageSettings), typeof(IParkingProvider), typeof(IFenritixExportHubService), typeof(IMainThreadService) })
            c.RegisterInstance(type, typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!.MakeGenericMethod(type, typeof(Nothing)).Invoke(null, null)!);
        c.RegisterInstance(GlobalState);
        c.RegisterInstance<ILogService>(DispatchProxy.Create<ILogService, ConsoleLog>());
        c.RegisterInstance<IGlobalStateConfig>(DispatchProxy.Create<IGlobalStateConfig, Defaults>());
        c.Register<IDatabaseService>(() => { var db = new MainDatabaseService(folder); db.InitializeSqlite(); return db; }, Lifestyle.Singleton);
        c.RegisterSingleton(typeof(IRepository<>), typeof(CachedSqliteRepository<>));
        c.Register<IPosTicketRecordsDatabaseService>(() => { var db = new PosTicketRecordsDatabaseService(Path.Combine(folder, "records")); db.InitializeSqlite("master-till"); return db; }, Lifestyle.Singleton);
        // the repositories, the import handlers and the services: each interface of the project that one class of 007 or 011 implements
        var assemblies = new[] { typeof(ItemRepository).Assembly, typeof(BosApiService).Assembly };
        foreach (var service in assemblies.SelectMany(a => a.GetExportedTypes()).Where(t => t.IsInterface && t.Name.EndsWith("Repository") || typeof(IBaseImportHandler).IsAssignableFrom(t) && t.IsInterface && t != typeof(IBaseImportHandler)))
        {
            var implementations = assemblies.SelectMany(a => a.GetExportedTypes()).Where(t => t.IsClass && !t.IsAbstract && service.IsAssignableFrom(t) && !t.IsGenericType).ToList();
            if (implementations.Count == 1 && !c.GetCurrentRegistrations().Any(r => r.ServiceType == service))
                c.Register(service, implementations[0], Lifestyle.Singleton);
        }
        c.Register<IBackgroundJobManager, BackgroundJobManager>(Lifestyle.Singleton);
        c.Register<ISyncWebApi, SyncWebApi>(Lifestyle.Singleton);
        c.Register<IFenritixExportService, FenritixExportService>(Lifestyle.Singleton);
        c.Register<IWebSocketService, WebsocketService>(Lifestyle.Singleton);
        c.Register<ITransactionStorage, SqliteTransactionStorage>(Lifestyle.Singleton);
        c.Register<ITransactionStorageService>(() => new TransactionStorageService(c.GetInstance<ITransactionStorage>()), Lifestyle.Singleton);
        c.Register<ILocalOrderService, LocalOrderService>(Lifestyle.Singleton);
        c.Register<ITransactionProcessorStateStorage, TransactionProcessorStateStorage>(Lifestyle.Singleton);
        c.Register<ITransactionProcessService, TransactionStorageProcessorService>(Lifestyle.Singleton);
        c.Register<PosTicketController>(Lifestyle.Transient);
    }

    public void Dispose()
    {
        _server?.Dispose();
        Get<IDatabaseService>().DeInitializeSqlite();
    }

    static async Task Main(string[] args)
    {
        using var till = await Start(args[0], args[1], args[2], args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "master-till"));
        Console.WriteLine($"Master till at {till.Url}/api/posticket/ (device {till.GlobalState.DeviceId}, company {till.GlobalState.CompanyId})");
        await Task.Delay(Timeout.Infinite);
    }

    /// <summary>007's PosWebServer on the address given instead of this machine's own (which a kitchen screen may hold).</summary>
    sealed class TillWebServer(string url, IWebSocketService webSocketService, NetworkService networkService) : PosWebServer(webSocketService, networkService)
    {
        public override string[] UrlPrefixes => new[] { url };
    }

    /// <summary>The platform and UI services a master till's web server never reaches: each call does nothing.</summary>
    public class Nothing : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args) => Default(method.ReturnType);

        public static object Default(Type type) =>
            type == typeof(Task) ? Task.CompletedTask
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)
                ? typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, [Default(type.GetGenericArguments()[0])])
            : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }

    /// <summary>The till's global state: what activation and sync set is kept; the token as the device keeps it.</summary>
    public class GlobalStateValues : DispatchProxy
    {
        readonly Dictionary<string, object> _values = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var name = method.Name.StartsWith("get_") || method.Name.StartsWith("set_") ? method.Name[4..] : method.Name;
            if (method.Name.StartsWith("set_") || method.Name == nameof(IGlobalState.SetApiToken))
            {
                _values[name.Replace("Set", "")] = args[0];
                return method.Name.StartsWith("set_") ? null : Task.CompletedTask;
            }
            if (method.Name == nameof(IGlobalState.GetApiToken))
                return Task.FromResult((string)_values.GetValueOrDefault("ApiToken"));
            return method.Name.StartsWith("get_") && _values.TryGetValue(name, out var value) ? value : Nothing.Default(method.ReturnType);
        }
    }

    /// <summary>The till's log: warnings, errors and exceptions go to the console's error output.</summary>
    public class ConsoleLog : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name is "Warning" or "Error" or "Exception")
                Console.Error.WriteLine($"master till {method.Name}: " + string.Join(" ", args.Where(a => a is string or Exception)));
            return Nothing.Default(method.ReturnType);
        }
    }

    /// <summary>The embedded configuration: every setting at its default.</summary>
    public class Defaults : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args) => args[1];
    }
}
