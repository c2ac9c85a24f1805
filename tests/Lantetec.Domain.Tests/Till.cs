using System.Reflection;
using BackOffice;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using SimpleInjector;
using Lantetec.SelfCheckout;

namespace Lantetec.Domain.Tests;

/// <summary>
/// A till as 008's program joins it: the kiosk's DependencyBuilder, with its GlobalState and 003's platform services as the
/// kiosk's head registers them, on its own app-data folder (a temporary one), pointed at the back-office stand-in on 127.0.0.1.
/// The program builds its container once per process; a test builds a fresh one for each till (tests run one at a time).
/// </summary>
public sealed class Till : IAsyncDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "till-" + Guid.NewGuid().ToString("N"));
    public BackOfficeServer BackOffice { get; private set; }
    public IGlobalState GlobalState => Get<IGlobalState>();
    readonly Container _container = new();
    /// <summary>
    /// Holds the process's XDG_DATA_HOME from before this till replaced it, so DisposeAsync can put
    /// it back. If it was unset, this is null, and setting null removes the variable again.
    /// </summary>
    readonly string _appData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    /// <summary>
    /// Runs once per process, before the first till's container exists, so every till shares the
    /// same platform services.
    /// </summary>
    static Till() => Lantetec.SelfCheckout.Host.Program.RegisterPlatformServices();

    public static async Task<Till> Start(string seedFile = null, Action<Container, string> register = null)
    {
        // The constructor runs first, so the container exists. The back office has to be up before
        // the global state is touched, because WebUrl takes its Url.
        var till = new Till(register) { BackOffice = await BackOfficeServer.Start(0, seedFile) };
        till.GlobalState.WebUrl = till.BackOffice.Url;
        till.GlobalState.IsEnabled = true;
        return till;
    }

    Till(Action<Container, string> register)
    {
        Directory.CreateDirectory(Folder);
        // This must be set before the container and App are built, so that storage resolved
        // afterwards lands in this till's folder. The variable is process-wide, which is one
        // reason tests run one at a time.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder); // the app-data folder of 003's storage
        _container.Options.AllowOverridingRegistrations = true; // a test may register services of its own over the kiosk's
        // Swaps DependencyBuilder's static container and instance for fresh ones. Without this, a
        // second till would reuse the first till's registrations and singletons.
        typeof(DependencyBuilder).GetField("_builder", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, _container);
        typeof(DependencyBuilder).GetField("_dp", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, new DependencyBuilder());
        // Simple Injector locks a container on its first resolve, so a test's own registrations
        // must come before App.
        register?.Invoke(_container, Folder);
        _ = new App(); // the kiosk's App: its resources, and the container verified on its first Resolve
    }

    public T Get<T>() where T : class => _container.GetInstance<T>();

    /// <summary>The app's start schedules its background jobs: the sync task (the job that SyncService starts and triggers) and the ticket upload.</summary>
    public void ScheduleSync() => Get<BackgroundJobs>().Initialize();

    public async ValueTask DisposeAsync()
    {
        // Background jobs stop before SQLite is deinitialised, so no job reaches a closed
        // database. The database is closed before the folder is deleted, so its files are no
        // longer open.
        Get<IBackgroundJobManager>().Dispose();
        Get<IDatabaseService>().DeInitializeSqlite();
        await BackOffice.DisposeAsync();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _appData);
        Directory.Delete(Folder, true);
    }

    /// <summary>A service that a test does not reach: every call does nothing and answers the type's default (as the master till's).</summary>
    public class Nothing : global::Till.MasterTill.Nothing { }

    /// <summary>A device's global state for a test without a till: properties keep what is set.</summary>
    public class GlobalStateValues : DispatchProxy
    {
        readonly Dictionary<string, object> _values = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name.StartsWith("set_"))
            {
                // Strips the four-letter prefix, so "set_WebUrl" stores under "WebUrl", the same
                // key its getter reads.
                _values[method.Name[4..]] = args[0];
                return null;
            }
            // An unset property, or any method that is not an accessor, answers the default of its
            // return type.
            return method.Name.StartsWith("get_") && _values.TryGetValue(method.Name[4..], out var value) ? value : Nothing.Default(method.ReturnType);
        }
    }

    /// <summary>The embedded configuration, with the feed read in pages of two records.</summary>
    public class Config : DispatchProxy
    {
        readonly IGlobalStateConfig _embedded = new Configuration.GlobalStateConfig<ConfigurationJSON>("Lantetec.Domain", typeof(Configuration.GlobalStateConfig<>).Assembly);
        /// <summary>
        /// The list pattern matches only a two-argument call whose first argument is "BatchSize".
        /// That call answers 2 whatever the default passed. Every other call reaches the embedded
        /// configuration.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => args is ["BatchSize", _] ? 2 : method.Invoke(_embedded, args);
    }
}
