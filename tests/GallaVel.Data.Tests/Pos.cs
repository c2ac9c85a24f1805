/*
 * Wires the data layer into a SimpleInjector container on a database folder unique to each
 * instance. Every service is a singleton, so each Get of a type returns the same object for the
 * life of the instance. FolderStorage maps all storage paths into the folder. The GlobalState
 * proxy answers only the company id. The ticket-records database is opened in the constructor; the
 * main database is opened the first time something resolves it. Dispose closes both and then
 * deletes the folder.
 */
using System.Reflection;
using Alvono.Forms.Interfaces;
using GallaVel.Data;
using GallaVel.Data.Sqlite;
using GallaVel.Data.TicketStorage;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Services;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Services;
using SimpleInjector;

namespace GallaVel.Data.Tests;

/// <summary>
/// The data layer wired as the apps wire it (008 DependencyBuilder, App.Init), on databases in a temporary folder.
/// </summary>
public sealed class Pos : IDisposable
{
    /// <summary>
    /// The company id the GlobalState proxy hands to the repositories.
    /// </summary>
    public const int CompanyId = 1;
    /// <summary>
    /// Format "N" gives 32 hex digits with no dashes, so parallel instances never share a folder.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "pos-" + Guid.NewGuid().ToString("N"));
    readonly Container _container = new();

    public Pos()
    {
        Directory.CreateDirectory(Folder);
        IStorageService storage = new FolderStorage(Folder);
        // The factory runs once, on first resolve, and initializes SQLite before handing the
        // service out, so no consumer sees an unopened main database.
        _container.Register<IDatabaseService>(() =>
        {
            var service = new MainDatabaseService(storage.MyDocumentsPath);
            service.InitializeSqlite();
            return service;
        }, Lifestyle.Singleton);
        _container.Register<IPosTicketRecordsDatabaseService>(() => new PosTicketRecordsDatabaseService(storage.PosTicketRecordsDatabasePath), Lifestyle.Singleton);
        // An open generic registration: the container builds one CachedSqliteRepository<T> per
        // entity type T and reuses it.
        _container.RegisterSingleton(typeof(IRepository<>), typeof(CachedSqliteRepository<>));
        // The proxy instance is registered as is, so every consumer shares it.
        _container.RegisterInstance(DispatchProxy.Create<IGlobalState, GlobalState>());
        _container.Register<IUserRepository, UserRepository>(Lifestyle.Singleton);
        _container.Register<IItemRepository, ItemRepository>(Lifestyle.Singleton);
        _container.Register<IVatGroupRepository, VatGroupRepository>(Lifestyle.Singleton);
        _container.Register<IOrderRepository, OrderRepository>(Lifestyle.Singleton);
        _container.Register<IPosTicketRecordRepository, PosTicketRecordRepository>(Lifestyle.Singleton);
        _container.Register<IParkedOrderRepository, ParkedOrderRepository>(Lifestyle.Singleton);
        _container.Register<IPosTicketProcessorStateRepository, PosTicketProcessorStateRepository>(Lifestyle.Singleton);
        _container.Register<IPosTransactionStorageItemRepository, PosTransactionStorageItemRepository>(Lifestyle.Singleton);
        _container.Register<ITransactionStorage, SqliteTransactionStorage>(Lifestyle.Singleton);
        // A lambda is needed to pass the container's own ITransactionStorage singleton into the
        // constructor.
        _container.Register<ITransactionStorageService>(() => new TransactionStorageService(Get<ITransactionStorage>()), Lifestyle.Singleton);
        _container.Register<ITransactionProcessorStateStorage, TransactionProcessorStateStorage>(Lifestyle.Singleton);
        // The records database is opened here with its password; the main database is opened
        // inside its factory on first resolve.
        Get<IPosTicketRecordsDatabaseService>().InitializeSqlite("mobile-db-password");
    }

    public T Get<T>() where T : class => _container.GetInstance<T>();

    public void Dispose()
    {
        // If nothing resolved the main database yet, this Get creates and initializes it just
        // before closing it.
        Get<IDatabaseService>().DeInitializeSqlite();
        Get<IPosTicketRecordsDatabaseService>().DeInitializeSqlite();
        // Deleting comes last, after both DeInitializeSqlite calls; true removes the database
        // files and anything else inside.
        Directory.Delete(Folder, true);
    }

    /// <summary>
    /// Puts every path in the test folder, with the records database in a file named "records";
    /// free space reads as 0 and no asset image is found.
    /// </summary>
    class FolderStorage(string folder) : IStorageService
    {
        public string GetMyDocumentsPath(string fileName) => Path.Combine(folder, fileName);
        public string MyDocumentsPath => folder;
        public string PosTicketRecordsDatabasePath => Path.Combine(folder, "records");
        public string LogDirectory => folder;
        public Task<ulong> GetFreeSpace() => Task.FromResult(0UL);
        public byte[] GetImageFromAsset(string imageName, string countryISOCode) => null;
    }

    /// <summary>The device's global state: only the company is set.</summary>
    public class GlobalState : DispatchProxy
    {
        /// <summary>
        /// A getter named get_CompanyId returns CompanyId; other value-type members return their
        /// default (a bool reads false, an int 0); reference types and void calls return null, so
        /// setters keep nothing.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == "get_CompanyId" ? CompanyId : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
