/*
 * Builds the app's SimpleInjector container and serves instances from it through Resolve and
 * ResolveAll. Current is a lazily created shared instance, and Init must complete before any
 * Resolve call. Init creates and loads the configuration first, because the log service and its
 * enricher read it. It then registers platform services from the Xamarin.Forms DependencyService,
 * the database, import and export services, both kitchen API implementations, server and
 * background components, view models and UI services.
 */
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using Alvono.Forms.ViewModels;
using KitchenScreen.Controllers;
using KitchenScreen.Database;
using KitchenScreen.ImportHandlers;
using KitchenScreen.Interfaces;
using KitchenScreen.ViewModel;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Lantetec.Domain.Interfaces;

namespace KitchenScreen.Services
{
    public class DependencyResolver : IDependencyResolver
    {
        private static DependencyResolver _current;

        public static DependencyResolver Current
        {
            get { return _current ?? (_current = new DependencyResolver()); }
        }

        /// <summary>
        /// SimpleInjector locks the container on the first resolve, so every registration must
        /// happen in Init before Resolve or ResolveAll is used.
        /// </summary>
        private Container _builder = new Container();

        public async Task Init()
        {
            var conf = new ConfigurationService();
            await conf.Init();

            var LogService = new LogService(DependencyService.Resolve<IStorageService>(), DependencyService.Resolve<IAppInfo>(), conf);
            // Each run of Init starts the log with a new random Guid string.
            LogService.Initialize(Guid.NewGuid().ToString());

            //register classes to be instantiate in the new instance of the dependency container
            _builder.RegisterSingleton<IConfigurationService>(() => conf);
            _builder.RegisterSingleton<ILogService>(() => LogService);
            _builder.RegisterSingleton<IAppInfo>(() => DependencyService.Resolve<IAppInfo>());
            _builder.RegisterSingleton<IStorageService>(() => DependencyService.Resolve<IStorageService>());
            _builder.RegisterSingleton<IActivationService>(() => DependencyService.Resolve<IActivationService>());
            // The database context is created, and its schema ensured, on first resolve; the same
            // instance is then shared for the rest of the app's life.
            _builder.RegisterSingleton(() => { var db = new KitchenScreenDbContext(); db.Database.EnsureCreated(); return db; });
            _builder.Register<ILocalizer>(() => new Localizer("KitchenScreen.Localization.Resources", typeof(DependencyResolver).GetTypeInfo().Assembly, "en-US"), Lifestyle.Singleton);

            //import handlers
            _builder.RegisterSingleton<IDeviceImportHandler, DeviceImportHandler>();

            //Export processors  
            _builder.RegisterSingleton<IFenritixExportService, FenritixExportService>();

            // Registered as a collection so that ConfigurationService.GetKitchenApiService can
            // pick one by its concrete type.
            _builder.Collection.Register<IKitchenApiService>(new[] { typeof(LocalServerApiService), typeof(CloudApiService) });
            _builder.RegisterSingleton<IDependencyResolver>(() => this);
            _builder.RegisterSingleton<NetworkService>();
            _builder.RegisterSingleton<KitchenScreenWebApiController>();
            _builder.RegisterSingleton<KitchenScreenServer>();
            _builder.RegisterSingleton<BackgroundJobManager>();

            //pages and viewmodels
            _builder.Register<MainViewModel>();
            _builder.RegisterSingleton<RegisterViewModel>();
            _builder.RegisterSingleton<SettingsViewModel>();
            _builder.RegisterSingleton<LoginViewModel>();
            _builder.RegisterSingleton<SyncViewModel>();
            _builder.RegisterSingleton<HistoryViewModel>();
            _builder.Register<OptionsViewModel>();

            //services
            _builder.RegisterSingleton<IMainThreadService, MainThreadService>();
            _builder.RegisterSingleton<IBusyService, BusyService>();
            _builder.RegisterSingleton<IBusyViewModel, BusyViewModel>();
        }

        public T Resolve<T>() where T : class
        {
            return _builder.GetInstance<T>();
        }

        public IEnumerable<T> ResolveAll<T>() where T : class
        {
            return _builder.GetAllInstances<T>();
        }
    }
}
