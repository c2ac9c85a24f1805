/*
 * Builds and holds a single Simple Injector container for the self-checkout app and exposes it
 * through the IDependencyBuilder resolve methods. When the class is first used, the static Current
 * instance is created, and its constructor registers every service, repository, import handler,
 * view model and page into the shared static container. Platform services come from Xamarin.Forms
 * DependencyService. Most other types are auto-wired by the container, which picks their
 * constructors through the nested InternalConstructorResolutionBehavior. That behaviour has to be
 * installed before the first registration.
 */
using Alvono.Forms;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Services;
using Alvono.Forms.ViewModels;
using Alvono.Forms.ViewModels.Modal;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantetec.Domain;
using Lantetec.Domain.ActionHandlers;
using Lantetec.Domain.Configuration;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Flights;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.FenritixExportHandlers;
using Lantetec.Domain.Services;
using Lantetec.Domain.Services.SaleServices;
using Lantetec.Domain.Services.SaleServices.BarcodeProcessor;
using Lantetec.Domain.Sync;
using Lantetec.SelfCheckout.Import;
using Lantetec.SelfCheckout.ViewModels;
using Lantetec.SelfCheckout.Views;
using GallaVel.Data;
using GallaVel.Data.Sqlite;
using GallaVel.Data.TicketStorage;
using TransactionStorage = Lantetec.Ticketstorage;
using Lantetec.Ticketstorage.Interfaces;
using Lantetec.Ticketstorage.Services;
using Lantetec.Domain.Ticketing;
using Lantetec.Domain.Interfaces.FenritixExportHandlers;

namespace Lantetec.SelfCheckout
{
    /// <summary>
    /// Wraps one static container, so every instance of this class reads and writes the same
    /// registrations. Callers normally reach it through Current.
    /// </summary>
    public class DependencyBuilder : IDependencyBuilder
    {
        /// <summary>
        /// Declared above _dp on purpose. Static field initializers run in textual order, so the
        /// container already exists when _dp's constructor starts registering into it; swapping the
        /// two lines would make that constructor see a null container.
        /// </summary>
        private static Container _builder = new Container();
        /// <summary>
        /// Created during type initialization, and its constructor performs all the registrations.
        /// Constructing a second instance would register the same service types again on the shared
        /// container, and Simple Injector rejects duplicate registrations by default.
        /// </summary>
        private static DependencyBuilder _dp = new DependencyBuilder();
        /// <summary>
        /// Single entry point used by the app to reach the configured container.
        /// </summary>
        public static DependencyBuilder Current => _dp;

        /// <summary>
        /// Registers only, without resolving anything itself. Lambdas passed to Register run later,
        /// on first resolution, so they may call GetInstance for types registered further down in
        /// this constructor.
        /// </summary>
        public DependencyBuilder()
        {
            #region Registration

            {
                // Must come before any Register call, because Simple Injector refuses to change
                // this option once a registration exists. The behaviour object is created before
                // the assignment, so it captures the container's default behaviour and can fall
                // back to it.
                _builder.Options.ConstructorResolutionBehavior = new InternalConstructorResolutionBehavior(_builder);
                // Exposes the platform print service as a one-element sequence for consumers that
                // ask for all print services. As a singleton, the list is built once on first
                // resolution and then reused.
                _builder.Register<IEnumerable<IPrintService>>(() => {
                        return new List<IPrintService>() {
                                Xamarin.Forms.DependencyService.Get<IPrintService>()
                            };
                    }, Lifestyle.Singleton);
                // Platform-specific implementations are looked up in Xamarin.Forms
                // DependencyService when first requested. The singleton lifestyle then keeps that
                // first result for the rest of the app's life.
                _builder.Register<IDeviceDiagnostics>(() => Xamarin.Forms.DependencyService.Get<IDeviceDiagnostics>(), Lifestyle.Singleton);
                _builder.Register<ISecureStorage>(() => Xamarin.Forms.DependencyService.Get<ISecureStorage>(), Lifestyle.Singleton);
                _builder.Register<IDeviceInfo>(() => Xamarin.Forms.DependencyService.Get<IDeviceInfo>(), Lifestyle.Singleton);
                _builder.Register<ILocalPreferences>(() => Xamarin.Forms.DependencyService.Get<ILocalPreferences>(), Lifestyle.Singleton);
                _builder.Register<IActivationService>(() => Xamarin.Forms.DependencyService.Get<IActivationService>(), Lifestyle.Singleton);
                _builder.Register<IAppInfo>(() => Xamarin.Forms.DependencyService.Get<IAppInfo>(), Lifestyle.Singleton);
                _builder.Register<IUsbService>(() => Xamarin.Forms.DependencyService.Get<IUsbService>(), Lifestyle.Singleton);
                _builder.Register<IPrintConverter>(() => Xamarin.Forms.DependencyService.Get<IPrintConverter>(), Lifestyle.Singleton);
                _builder.Register<IFileStorage>(() => Xamarin.Forms.DependencyService.Get<IFileStorage>(), Lifestyle.Singleton);
                // Reads the SalePageSettings entry from the global configuration, passing a new
                // SalePageSettings as the second argument. IGlobalStateConfig is only registered
                // further down, which works because the lambda runs at resolve time. The settings
                // are read once and cached.
                _builder.Register<ISalePageSettings>(() => _builder.GetInstance<IGlobalStateConfig>().GetDefaultValue(nameof(ConfigurationJSON.SalePageSettings), new SalePageSettings()), Lifestyle.Singleton);
                _builder.Register<ICashDrawerService>(() => Xamarin.Forms.DependencyService.Get<ICashDrawerService>(), Lifestyle.Singleton);
                _builder.Register<IStorageService>(() => Xamarin.Forms.DependencyService.Get<IStorageService>(), Lifestyle.Singleton);

                // Delegate registration, because the service needs a storage path and an
                // initialization step that auto-wiring cannot supply.
                _builder.Register<IDatabaseService>(() =>
                {
                    // The documents path comes straight from DependencyService, not from the
                    // container's IStorageService registration, though both go through the same
                    // DependencyService lookup.
                    var service = new MainDatabaseService(Xamarin.Forms.DependencyService.Get<IStorageService>().MyDocumentsPath);
                    // Runs before the instance is handed out, so every consumer receives an
                    // initialized database. Being a singleton, this happens once per container.
                    service.InitializeSqlite();
                    return service;
                }, Lifestyle.Singleton);

                _builder.Register<IPosTicketRecordsDatabaseService>(() =>
                {
                    // Uses a separate database file (PosTicketRecordsDatabasePath) and, unlike the
                    // main database above, is returned without an explicit initialization call.
                    return new PosTicketRecordsDatabaseService(Xamarin.Forms.DependencyService.Get<IStorageService>().PosTicketRecordsDatabasePath);
                }, Lifestyle.Singleton);

                // Resources are loaded from this assembly's AppResources, with en-US given as the
                // culture argument.
                _builder.Register<ILocalizer>(() => new Localizer("Lantetec.SelfCheckout.Resources.AppResources", typeof(DependencyBuilder).GetTypeInfo().Assembly, "en-US"), Lifestyle.Singleton);

                // Built eagerly while the constructor runs, unlike the lambda-based registrations.
                // Every request for IGlobalStateConfig returns this same object.
                var configuration = new GlobalStateConfig<ConfigurationJSON>("Lantetec.Domain", typeof(GlobalStateConfig<>).GetTypeInfo().Assembly);
                // Open-generic mapping: each closed IRepository<T> a consumer asks for gets its
                // own CachedSqliteRepository<T> singleton. For example, IRepository<Item> and
                // IRepository<Order> are two separate instances.
                _builder.RegisterSingleton(typeof(IRepository<>), typeof(CachedSqliteRepository<>));
                _builder.Register<IGlobalStateConfig>(() => configuration, Lifestyle.Singleton);
                // GlobalState is auto-wired, so each of its constructor parameters must be
                // resolvable from the registrations in this constructor.
                _builder.Register<IGlobalState, GlobalState>(Lifestyle.Singleton);
                _builder.Register<ILocationGroupRepository, LocationGroupRepository>(Lifestyle.Singleton);

                //It is not needed but i made it to respect dependency builder pattern and can be used in other places in the app
                _builder.Register<IDependencyBuilder>(() => this, Lifestyle.Singleton);
            }

            // Type-to-type registrations like these let the container build the implementation
            // itself. It picks a constructor through InternalConstructorResolutionBehavior and
            // fills the parameters from other registrations, sharing one instance per service
            // type.
            _builder.Register<IUserRepository, UserRepository>(Lifestyle.Singleton);

            _builder.Register<IVatGroupRepository, VatGroupRepository>(Lifestyle.Singleton);
            _builder.Register<IFloorObjectRepository, FloorObjectRepository>(Lifestyle.Singleton);
            _builder.Register<IImportedSettingItemRepository, ImportedSettingItemRepository>(Lifestyle.Singleton);
            _builder.Register<IReceiptConfigurationRepository, ReceiptConfigurationRepository>(Lifestyle.Singleton);
            _builder.Register<IItemFormFieldRepository, ItemFormFieldRepository>(Lifestyle.Singleton);
            _builder.Register<IMenuConfigurationRepository, MenuConfigurationRepository>(Lifestyle.Singleton);
            _builder.Register<IPosTicketRecordRepository, PosTicketRecordRepository>(Lifestyle.Singleton);
            _builder.Register<IPosTicketProcessorStateRepository, PosTicketProcessorStateRepository>(Lifestyle.Singleton);
            _builder.Register<IItemFormSchemaRepository, ItemFormSchemaRepository>(Lifestyle.Singleton);
            _builder.Register<IVmrGroupRepository, VmrGroupRepository>(Lifestyle.Singleton);
            _builder.Register<IVmrRateRepository, VmrRateRepository>(Lifestyle.Singleton);
            _builder.Register<IItemSubGroupRepository, ItemSubGroupRepository>(Lifestyle.Singleton);
            _builder.Register<IItemGroupRepository, ItemGroupRepository>(Lifestyle.Singleton);
            _builder.Register<IPriceLineRepository, PriceLineRepository>(Lifestyle.Singleton);
            _builder.Register<IAirportRepository, AirportRepository>(Lifestyle.Singleton);
            _builder.Register<IFlightRepository, FlightRepository>(Lifestyle.Singleton);
            _builder.Register<IItemRepository, ItemRepository>(Lifestyle.Singleton);
            _builder.Register<IParkedOrderRepository, ParkedOrderRepository>(Lifestyle.Singleton);
            _builder.Register<IPromotionRepository, PromotionRepository>(Lifestyle.Singleton);
            _builder.Register<IOrderRepository, OrderRepository>(Lifestyle.Singleton);
            _builder.Register<IOrderLineRepository, OrderLineRepository>(Lifestyle.Singleton);

            // Registered under the concrete class CommandFactory, so consumers must depend on that
            // class rather than an interface.
            _builder.Register<IPrintServiceFactory, PrintServiceFactory>(Lifestyle.Singleton);
            _builder.Register<CommandFactory>(Lifestyle.Singleton);

            _builder.Register<NetworkService>(Lifestyle.Singleton);

            _builder.Register<SyncWebApi>(Lifestyle.Singleton);

            _builder.Register<LogoutService>(Lifestyle.Singleton);
            _builder.Register<RefundService>(Lifestyle.Singleton);
            _builder.Register<CustomerService>(Lifestyle.Singleton);
            _builder.Register<RemarkService>(Lifestyle.Singleton);
            _builder.Register<ParkingService>(Lifestyle.Singleton);
            // Fully qualified because the Parking namespace is not imported at the top of the
            // file.
            _builder.Register<Lantetec.Domain.Parking.IParkingProvider, Lantetec.Domain.Parking.LocalParkingProvider>(Lifestyle.Singleton);
            _builder.Register<CartService>(Lifestyle.Singleton);
            _builder.Register<AddItemService>(Lifestyle.Singleton);
            _builder.Register<OrderService>(Lifestyle.Singleton);
            _builder.Register<PrintService>(Lifestyle.Singleton);
            _builder.Register<InvoiceService>(Lifestyle.Singleton);
            _builder.Register<LoyaltyService>(Lifestyle.Singleton);
            _builder.Register<DrawerService>(Lifestyle.Singleton);
            _builder.Register<SaleService>(Lifestyle.Singleton);
            _builder.Register<TransactionService>(Lifestyle.Singleton);
            _builder.Register<KitchenService>(Lifestyle.Singleton);
            _builder.Register<PayService>(Lifestyle.Singleton);
            _builder.Register<ReturnService>(Lifestyle.Singleton);
            _builder.Register<ReprintService>(Lifestyle.Singleton);
            _builder.Register<TicketPreviewService>(Lifestyle.Singleton);
            _builder.Register<SyncService>(Lifestyle.Singleton);
            _builder.Register<LocationService>(Lifestyle.Singleton);
            _builder.Register<BarcodeService>(Lifestyle.Singleton);
            _builder.Register<Scanner>(Lifestyle.Singleton);
            _builder.Register<LoginService>(Lifestyle.Singleton);
            _builder.Register<EkasaService>(Lifestyle.Singleton);
            _builder.Register<PaymentTypesService>(Lifestyle.Singleton);

            _builder.Register<FlightService>(Lifestyle.Singleton);

            _builder.Register<FormService>(Lifestyle.Singleton);
            _builder.Register<CashcountService>(Lifestyle.Singleton);
            _builder.Register<PaymentService>(Lifestyle.Singleton);
            _builder.Register<PrintHelperService>(Lifestyle.Singleton);
            _builder.Register<SessionManager>(Lifestyle.Singleton);
            // From here on, interface registrations are mixed with concrete-only ones. A consumer
            // has to ask for exactly the type used in the registration.
            _builder.Register<ISaleStorage, SaleStorage>(Lifestyle.Singleton);
            _builder.Register<HttpManagerInterceptor>(Lifestyle.Singleton);
            _builder.Register<PosTicketUploader>(Lifestyle.Singleton);
            _builder.Register<BarcodeProcessorService>(Lifestyle.Singleton);
            _builder.Register<IBackgroundJobManager, BackgroundJobManager>(Lifestyle.Singleton);
            _builder.Register<IFenritixExportService, FenritixExportService>(Lifestyle.Singleton);
            _builder.Register<SynchronizeServiceTask>(Lifestyle.Singleton);
            _builder.Register<IPosTicketStorage, PosTicketStorageService>(Lifestyle.Singleton);
            // Created by a delegate with a plain constructor call, so the container does no
            // constructor selection for this type.
            _builder.Register<ITransactionDescriptor>(() => new TransactionDescriptor(), Lifestyle.Singleton);
            _builder.Register<IConnectionService, ConnectionService>(Lifestyle.Singleton);
            _builder.Register<IUsbDrawerService, SimpleDrawerService>(Lifestyle.Singleton);
            _builder.Register<IInvoicePrinterService, InvoicePrinterService>(Lifestyle.Singleton);

            _builder.Register<OnlineOrderConverter>(Lifestyle.Singleton);
            _builder.Register<ICapacityService, FakeCapacityService>(Lifestyle.Singleton);
            _builder.Register<IOfflineOrderService, FakeOfflineOrderService>(Lifestyle.Singleton);
            _builder.Register<IOnlineOrderService, FakeOnlineOrderService>(Lifestyle.Singleton);
            _builder.Register<ITicketBarcodeRangeService, FakeTicketBarcodeRangeService>(Lifestyle.Singleton);

            _builder.Register<ILocalServerApiService, LocalServerApiService>(Lifestyle.Singleton);

            _builder.Register<ISaleStorageService, SaleStorageService>(Lifestyle.Singleton);
            _builder.Register<ISecondDeviceService, SecondDeviceService>(Lifestyle.Singleton);
            _builder.Register<IUserService, UserService>(Lifestyle.Singleton);
            _builder.Register<IAddItemToSaleService, AddItemToSaleService>(Lifestyle.Singleton);
            _builder.Register<BocaPrinterService>(Lifestyle.Singleton);

            // Transaction Storage
            _builder.Register<TransactionStorage.Interfaces.ITransactionStorage, SqliteTransactionStorage>(Lifestyle.Singleton);
            _builder.Register<ITransactionStorageService, TransactionStorageService>(Lifestyle.Singleton);
            _builder.Register<IKitchenPrinterService, KitchenPrinterService>(Lifestyle.Singleton);
            _builder.Register<IPosTicketProcessService, PosTicketProcessService>(Lifestyle.Singleton);
            _builder.Register<IKitchenScreenService, KitchenScreenService>(Lifestyle.Singleton);
            _builder.Register<IWebSocketService, WebsocketService>(Lifestyle.Singleton);
            _builder.Register<IBusyService, BusyService>(Lifestyle.Singleton);
            _builder.Register<IModalPageService, ModalPageService>(Lifestyle.Singleton);

            // register all types that implements IFenritixExportHandler
            _builder.Register<IFloorImportHandler, FloorImportHandler>(Lifestyle.Singleton);
            _builder.Register<IDeviceImportHandler, SelfCheckoutDeviceImportHandler>(Lifestyle.Singleton);
            _builder.Register<IUserImportHandler, UserImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemGroupImportHandler, ItemGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemSubGroupImportHandler, ItemSubGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemBrandImportHandler, ItemBrandImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemTagImportHandler, ItemTagImportHandler>(Lifestyle.Singleton);
            _builder.Register<IVatGroupImportHandler, VatGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemImportHandler, ItemImportHandler>(Lifestyle.Singleton);  // after ItemSubGroup, ItemGroup, Brand, Tags, VatGrpup
            _builder.Register<ILocationImportHandler, LocationImportHandler>(Lifestyle.Singleton);
            _builder.Register<IImportedSettingItemImportHandler, ImportedSettingItemImportHandler>(Lifestyle.Singleton);
            _builder.Register<IDeviceMenuConfigurationImportHandler, DeviceMenuConfigurationImportHandler>(Lifestyle.Singleton); // after item groups
            _builder.Register<IPromotionSettingImportHandler, PromotionSettingImportHandler>(Lifestyle.Singleton);
            _builder.Register<IPromotionImportHandler, PromotionImportHandler>(Lifestyle.Singleton);
            _builder.Register<IReceiptConfigurationImportHandler, ReceiptConfigurationImportHandler>(Lifestyle.Singleton);
            _builder.Register<IItemFormSchemaImportHandler, ItemFormSchemaImportHandler>(Lifestyle.Singleton);
            _builder.Register<ICurrencyImportHandler, CurrencyImportHandler>(Lifestyle.Singleton);
            _builder.Register<IVmrGroupImportHandler, VmrGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IVmrRateImportHandler, VmrRateImportHandler>(Lifestyle.Singleton);
            _builder.Register<IPriceLineImportHandler, PriceLineImportHandler>(Lifestyle.Singleton);
            _builder.Register<IAirportImportHandler, AirportImportHandler>(Lifestyle.Singleton);
            _builder.Register<IFlightImportHandler, FlightImportHandler>(Lifestyle.Singleton);
            _builder.Register<IOrderImportHandler, OrderImportHandler>(Lifestyle.Singleton);
            _builder.Register<ILocationGroupImportHandler, LocationGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IPackageDepositImportHandler, PackageDepositImportHandler>(Lifestyle.Singleton);
            _builder.Register<ICardSchemaImportHandler, CardSchemaImportHandler>(Lifestyle.Singleton);
            _builder.Register<IAgeGroupImportHandler, AgeGroupImportHandler>(Lifestyle.Singleton);
            _builder.Register<IPaymentTypeImportHandler, PaymentTypeImportHandler>(Lifestyle.Singleton);

            _builder.Register<ILocalOrderService, LocalOrderService>(Lifestyle.Singleton);
            _builder.Register<ITransactionCleanupService, TransactionCleanupService>(Lifestyle.Singleton);

            _builder.Register<IActionHandlerManager, ActionHandlerManager>(Lifestyle.Singleton);
            _builder.Register<StoreAndPrintActionHandler>(Lifestyle.Singleton);
            _builder.Register<DeviceInfoActionHandler>(Lifestyle.Singleton);
            _builder.Register<TicketFormatService>(Lifestyle.Singleton);
            _builder.Register<IPosTransactionStorageItemRepository, PosTransactionStorageItemRepository>(Lifestyle.Singleton);
            _builder.Register<ISlovakFiscalWrapperService, PC3000FiscalWrapperService>(Lifestyle.Singleton);
            // The pin-pad factory is platform-specific, so it comes from DependencyService like
            // the device services above.
            _builder.Register<IPinPadFactory>(() => Xamarin.Forms.DependencyService.Get<IPinPadFactory>(), Lifestyle.Singleton);
            _builder.Register<BosApiService>(Lifestyle.Singleton);

            //It is used scanner service within the app (instead of scan from keyboard)
            _builder.Register<IScannerService, Alvono.Forms.Components.Scanner>(Lifestyle.Singleton);

            _builder.Register<IConnectivity>(() => Xamarin.Forms.DependencyService.Get<IConnectivity>(), Lifestyle.Singleton);

            // Given this builder, so navigation can resolve page and view-model types through the
            // same container.
            _builder.Register<INavigationService>(()=> new NavigationService(this), Lifestyle.Singleton);

            _builder.Register<IAppMessageService, AppMessageService>(Lifestyle.Singleton);
            _builder.Register<IMainThreadService, MainThreadService>(Lifestyle.Singleton);
            _builder.Register<IDialogService, DialogService>(Lifestyle.Singleton);
            // Qualified with SelfCheckout.Services, which C# resolves against the enclosing
            // Lantetec namespace.
            _builder.Register<ILogService, SelfCheckout.Services.LogService>(Lifestyle.Singleton);
            _builder.Register<ISyncWebApi, SyncWebApi>(Lifestyle.Singleton);
            _builder.Register<IFenritixExportHubService, FakeFenritixHub>(Lifestyle.Singleton);
            // Registered under a closed generic base class, so consumers must request exactly
            // BaseBackgroundTask<LocationChangedEventArgs>.
            _builder.Register<BaseBackgroundTask<LocationChangedEventArgs>, FakeGpsServiceTask>(Lifestyle.Singleton);
            _builder.Register<ITransactionProcessService, TransactionStorageProcessorService>(Lifestyle.Singleton);
            _builder.Register<ITransactionProcessorStateStorage, TransactionProcessorStateStorage>(Lifestyle.Singleton);
            _builder.Register<BackgroundJobs>(Lifestyle.Singleton);

            // A singleton, so every consumer shares one busy indicator state, while the pages and
            // view models below are created fresh.
            _builder.Register<IBusyViewModel, BusyViewModel>(Lifestyle.Singleton);

            //For now, activation page as scan setting button will be always opened
            _builder.Register<ActivationViewModel>(Lifestyle.Transient);
            // Transient: each resolution builds a new view model, so no screen state carries over
            // between navigations.
            _builder.Register<IdleViewModel>(Lifestyle.Transient);

            // Pages are transient too, so each navigation gets a new page instance built by
            // auto-wiring.
            _builder.Register<ActivationPage>(Lifestyle.Transient);
            _builder.Register<IdlePage>(Lifestyle.Transient);

            //Used in ActivationViewModel
            _builder.Register<StringInputDialogViewModel>(Lifestyle.Transient);
            // The dialog page is transient, matching its view model above, so each prompt starts
            // empty.
            _builder.Register<Alvono.Forms.Dialogs.InputDialogPage>(Lifestyle.Transient);


            _builder.Register<SaleViewModel>(Lifestyle.Transient);
            _builder.Register<SalePage>(Lifestyle.Transient);
            // Two sale page types are registered side by side. Either can be resolved, and both
            // get new instances each time.
            _builder.Register<SalePage2>(Lifestyle.Transient);

            _builder.Register<PaymentViewModel>(Lifestyle.Transient);
            _builder.Register<PaymentPage>(Lifestyle.Transient);

            _builder.Register<SettingsViewModel>(Lifestyle.Transient);
            _builder.Register<SettingsPage>(Lifestyle.Transient);

            //Used in ActivationViewModel
            _builder.Register<MessagePopupDialogViewModel>(Lifestyle.Transient);
            // Transient like the other dialog, so each message popup is built anew.
            _builder.Register<Alvono.Forms.Dialogs.MessagePopupDialogPage>(Lifestyle.Transient);

            #endregion
        }
        /// <summary>
        /// Disposes the static container that Current and every other instance share. Resolving
        /// through any instance afterwards goes to a disposed container.
        /// </summary>
        public void Dispose()
        {
            _builder.Dispose();
        }

        public void Register<T>() where T : class
        {
        }

        /// <summary>
        /// Goes straight to the container, so a type that cannot be resolved surfaces the
        /// container's own exception. The first call also locks the container against further
        /// registrations.
        /// </summary>
        public T Resolve<T>() where T : class
        {
            return _builder.GetInstance<T>();
        }

        /// <summary>
        /// Non-generic variant for callers that only have a runtime Type, such as code choosing a
        /// page type dynamically.
        /// </summary>
        public object Resolve(Type type)
        {
            return _builder.GetInstance(type);
        }

        /// <summary>
        /// Uses the same container call as Resolve&lt;T&gt;, so it behaves identically for
        /// registered and unresolvable types.
        /// </summary>
        public T ResolveSafe<T>() where T : class
        {
            return _builder.GetInstance<T>();
        }
        /// <summary>
        /// Constructor selector installed on the container. Types with several public constructors
        /// get one picked here instead of being rejected by the default rule.
        /// </summary>
        public class InternalConstructorResolutionBehavior : SimpleInjector.Advanced.IConstructorResolutionBehavior
        {
            /// <summary>
            /// The default behaviour captured before replacement, used for every type that does not
            /// have more than one public constructor.
            /// </summary>
            private SimpleInjector.Advanced.IConstructorResolutionBehavior _original;

            /// <summary>
            /// Must be constructed before the container's option is reassigned; otherwise it would
            /// capture itself and recurse forever in GetConstructor.
            /// </summary>
            public InternalConstructorResolutionBehavior(Container container)
            {
                _original = container.Options.ConstructorResolutionBehavior;
            }

            /// <summary>
            /// Chooses the constructor the container uses for auto-wiring.
            /// </summary>
            public ConstructorInfo GetConstructor(Type implementationType)
            {
                // GetConstructors() without arguments already returns public instance
                // constructors, so this counts the same set that the next line indexes. Example: a
                // type with a parameterless constructor and one taking a service has a count of 2
                // and takes the shortcut.
                if (implementationType.GetConstructors().Count() > 1)
                {
                    // Takes whichever constructor sits at index 0 of the array reflection returns.
                    // Its parameters must still be resolvable, or resolution fails later.
                    var constructor = implementationType.GetConstructors(BindingFlags.Public | BindingFlags.Instance).ToArray()[0];

                    return constructor;
                }

                // One public constructor, or none, goes to the default behaviour, which accepts a
                // single public constructor and reports an error otherwise.
                return _original.GetConstructor(implementationType);
            }

            /// <summary>
            /// Always reports an empty error message. Any failure from GetConstructor, including
            /// the default behaviour's, propagates as an exception instead.
            /// </summary>
            public ConstructorInfo TryGetConstructor(Type implementationType, out string errorMessage)
            {
                errorMessage = "";
                return GetConstructor(implementationType);
            }
        }
    }
}
