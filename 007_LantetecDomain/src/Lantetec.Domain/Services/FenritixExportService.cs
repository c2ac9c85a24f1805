/*
 * Fans a batch of imported records out to a fixed set of per-entity import handlers and forwards
 * their progress events to one caller-supplied callback. The constructor receives each handler
 * once, and the service keeps it for its whole lifetime. SubscribeEvents and UnsubscribeEvents
 * attach and detach the callback. The two Process methods call the handlers one after another in a
 * hard-coded order. The service itself holds nothing but the handler references, so the caller
 * decides when to subscribe, when to process and when to unsubscribe.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Enums;
using Lantetec.Domain.FenritixExportHandlers;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Each public method is a fixed sequence of calls on the stored handlers. Adding a new entity
    /// type means adding a field, a constructor parameter and an assignment. The new handler then
    /// has to be placed, at the right position, in whichever of the four method lists it should
    /// take part in.
    /// </summary>
    public class FenritixExportService : IFenritixExportService
    {
        /// <summary>
        /// One handler per imported entity type. Each is assigned once in the constructor and never
        /// replaced, so subscriptions made through SubscribeEvents stay attached to the same
        /// instances that later process records.
        /// </summary>
        private readonly IFloorImportHandler _floorImportHandler;
        private readonly IDeviceImportHandler _deviceImportHandler;
        private readonly IItemFormSchemaImportHandler _itemFormSchemaHandler;
        private readonly ICurrencyImportHandler _currencyImportHandler;
        private readonly IVmrGroupImportHandler _vmrGroupImportHandler;
        private readonly IVmrRateImportHandler _vmrRateImportHandler;
        private readonly IUserImportHandler  _userImportHandler;
        private readonly IItemGroupImportHandler _itemGroupImportHandler;
        private readonly IItemSubGroupImportHandler _itemSubGroupImportHandler;
        private readonly IItemBrandImportHandler _itemBrandImportHandler;
        private readonly IItemTagImportHandler _itemTagImportHandler;
        private readonly IVatGroupImportHandler _vatGroupImportHandler;
        private readonly IItemImportHandler _itemImportHandler;
        private readonly ILocationImportHandler _locationImportHandler;
        private readonly IImportedSettingItemImportHandler _importedSettingItemImportHandler;
        private readonly IDeviceMenuConfigurationImportHandler _deviceMenuConfigurationImportHandler;
        private readonly IPromotionSettingImportHandler _promotionSettingImportHandler;
        private readonly IPromotionImportHandler _promotionImportHandler;
        private readonly IReceiptConfigurationImportHandler _receiptConfigurationImportHandler;
        private readonly IPriceLineImportHandler _priceLineImportHandler;
        private readonly IAirportImportHandler _airportImportHandler;
        private readonly IFlightImportHandler _flightImportHandler;
        private readonly IOrderImportHandler _orderImportHandler;
        private readonly ILocationGroupImportHandler _locationGroupImportHandler;
        private readonly IPackageDepositImportHandler _packageDepositImportHandler;
        private readonly ICardSchemaImportHandler _cardSchemaImportHandler;
        private readonly IAgeGroupImportHandler _ageGroupImportHandler;
        private readonly IPaymentTypeImportHandler _paymentTypeImportHandler;

        /// <summary>
        /// The parameter order differs from both the field declaration order and the order the
        /// handlers run in, so it carries no meaning for processing. A dependency container matches
        /// parameters by type, but a direct call must follow this exact parameter list. No argument
        /// is checked for null here, so a missing handler only shows up when a later method
        /// dereferences it.
        /// </summary>
        public FenritixExportService(
            IFloorImportHandler floorImportHandler,
            IUserImportHandler userImportHandler,
            IItemGroupImportHandler itemGroupImportHandler,
            IItemSubGroupImportHandler itemSubGroupImportHandler,
            IItemBrandImportHandler itemBrandImportHandler,
            IItemTagImportHandler itemTagImportHandler,
            IPromotionImportHandler promotionImportHandler,
            IPromotionSettingImportHandler promotionSettingImportHandler,
            IDeviceMenuConfigurationImportHandler deviceMenuConfigurationImportHandler,
            IImportedSettingItemImportHandler importedSettingItemImportHandler,
            ILocationImportHandler locationImportHandler,
            IItemImportHandler itemImportHandler,
            IVatGroupImportHandler vatGroupImportHandler,
            IReceiptConfigurationImportHandler receiptConfigurationImportHandler,
            IDeviceImportHandler deviceImportHandler,
            IItemFormSchemaImportHandler itemFormSchemaHandler,
            ICurrencyImportHandler currencyImportHandler,
            IVmrGroupImportHandler vmrGroupImportHandler,
            IVmrRateImportHandler vmrRateImportHandler,
            IPriceLineImportHandler priceLineImportHandler,
            IAirportImportHandler airportImportHandler,
            IFlightImportHandler flightImportHandler,
            IOrderImportHandler orderImportHandler,
            ILocationGroupImportHandler locationGroupImportHandler,
            IPackageDepositImportHandler packageDepositImportHandler,
            ICardSchemaImportHandler cardSchemaImportHandler,
            IAgeGroupImportHandler ageGroupImportHandler,
            IPaymentTypeImportHandler paymentTypeImportHandler)
        {
            // The order of these assignments does not matter; only the call order inside the
            // Process methods does.
            _floorImportHandler = floorImportHandler;
            _deviceImportHandler = deviceImportHandler;
            _itemFormSchemaHandler = itemFormSchemaHandler;
            _currencyImportHandler = currencyImportHandler;
            _vmrGroupImportHandler = vmrGroupImportHandler;
            _vmrRateImportHandler = vmrRateImportHandler;
            _priceLineImportHandler = priceLineImportHandler;
            _airportImportHandler = airportImportHandler;
            _flightImportHandler = flightImportHandler;
            _userImportHandler = userImportHandler;
            _itemGroupImportHandler = itemGroupImportHandler;
            _itemSubGroupImportHandler = itemSubGroupImportHandler;
            _itemBrandImportHandler = itemBrandImportHandler;
            _itemTagImportHandler = itemTagImportHandler;
            _promotionImportHandler = promotionImportHandler;
            _promotionSettingImportHandler = promotionSettingImportHandler;
            _deviceMenuConfigurationImportHandler = deviceMenuConfigurationImportHandler;
            _importedSettingItemImportHandler = importedSettingItemImportHandler;
            _locationImportHandler = locationImportHandler;
            _itemImportHandler = itemImportHandler;
            _vatGroupImportHandler = vatGroupImportHandler;
            _receiptConfigurationImportHandler = receiptConfigurationImportHandler;
            _orderImportHandler = orderImportHandler;
            _locationGroupImportHandler = locationGroupImportHandler;
            _packageDepositImportHandler = packageDepositImportHandler;
            _cardSchemaImportHandler = cardSchemaImportHandler;
            _ageGroupImportHandler = ageGroupImportHandler;
            _paymentTypeImportHandler = paymentTypeImportHandler;
        }

        /// <summary>
        /// Adds the same delegate to each listed handler's OnProgressEvent, so progress from any of
        /// them reaches one callback as SynchronizeProgressEventArgs. Multicast delegate
        /// combination keeps duplicates. Calling this twice with the same delegate therefore makes
        /// the callback fire twice per event.
        /// </summary>
        public void SubscribeEvents(Action<SynchronizeProgressEventArgs> onProgress)
        {
            _floorImportHandler.OnProgressEvent += onProgress;
            _deviceImportHandler.OnProgressEvent += onProgress;
            _userImportHandler.OnProgressEvent += onProgress;
            _itemGroupImportHandler.OnProgressEvent += onProgress;
            _itemSubGroupImportHandler.OnProgressEvent += onProgress;
            _itemBrandImportHandler.OnProgressEvent += onProgress;
            _itemTagImportHandler.OnProgressEvent += onProgress;
            _promotionImportHandler.OnProgressEvent += onProgress;
            _promotionSettingImportHandler.OnProgressEvent += onProgress;
            _deviceMenuConfigurationImportHandler.OnProgressEvent += onProgress;
            _importedSettingItemImportHandler.OnProgressEvent += onProgress;
            _locationImportHandler.OnProgressEvent += onProgress;
            _itemImportHandler.OnProgressEvent += onProgress;
            _vatGroupImportHandler.OnProgressEvent += onProgress;
            _itemFormSchemaHandler.OnProgressEvent += onProgress;
            _currencyImportHandler.OnProgressEvent += onProgress;
            _vmrGroupImportHandler.OnProgressEvent += onProgress;
            _vmrRateImportHandler.OnProgressEvent += onProgress;
            _priceLineImportHandler.OnProgressEvent += onProgress;
            _airportImportHandler.OnProgressEvent += onProgress;
            _flightImportHandler.OnProgressEvent += onProgress;
            _orderImportHandler.OnProgressEvent += onProgress;
            _locationGroupImportHandler.OnProgressEvent += onProgress;
            _packageDepositImportHandler.OnProgressEvent += onProgress;
            _cardSchemaImportHandler.OnProgressEvent += onProgress;
            _ageGroupImportHandler.OnProgressEvent += onProgress;
            _paymentTypeImportHandler.OnProgressEvent += onProgress;
        }

        /// <summary>
        /// Removes the delegate from the same handlers, in the same order, that SubscribeEvents
        /// attaches it to. Removal works by delegate equality, so the caller must pass the instance
        /// that was subscribed, or one with the same method and target. A separately written lambda
        /// would not match, and nothing would be removed. Each call removes one occurrence, so a
        /// double subscription needs two unsubscribes.
        /// </summary>
        public void UnsubscribeEvents(Action<SynchronizeProgressEventArgs> onProgress)
        {
            _floorImportHandler.OnProgressEvent -= onProgress;
            _deviceImportHandler.OnProgressEvent -= onProgress;
            _userImportHandler.OnProgressEvent -= onProgress;
            _itemGroupImportHandler.OnProgressEvent -= onProgress;
            _itemSubGroupImportHandler.OnProgressEvent -= onProgress;
            _itemBrandImportHandler.OnProgressEvent -= onProgress;
            _itemTagImportHandler.OnProgressEvent -= onProgress;
            _promotionImportHandler.OnProgressEvent -= onProgress;
            _promotionSettingImportHandler.OnProgressEvent -= onProgress;
            _deviceMenuConfigurationImportHandler.OnProgressEvent -= onProgress;
            _importedSettingItemImportHandler.OnProgressEvent -= onProgress;
            _locationImportHandler.OnProgressEvent -= onProgress;
            _itemImportHandler.OnProgressEvent -= onProgress;
            _vatGroupImportHandler.OnProgressEvent -= onProgress;
            _itemFormSchemaHandler.OnProgressEvent -= onProgress;
            _currencyImportHandler.OnProgressEvent -= onProgress;
            _vmrGroupImportHandler.OnProgressEvent -= onProgress;
            _vmrRateImportHandler.OnProgressEvent -= onProgress;
            _priceLineImportHandler.OnProgressEvent -= onProgress;
            _airportImportHandler.OnProgressEvent -= onProgress;
            _flightImportHandler.OnProgressEvent -= onProgress;
            _orderImportHandler.OnProgressEvent -= onProgress;
            _locationGroupImportHandler.OnProgressEvent -= onProgress;
            _packageDepositImportHandler.OnProgressEvent -= onProgress;
            _cardSchemaImportHandler.OnProgressEvent -= onProgress;
            _ageGroupImportHandler.OnProgressEvent -= onProgress;
            _paymentTypeImportHandler.OnProgressEvent -= onProgress;
        }

        /// <summary>
        /// Hands the same list, lastImportedId and isInitialImport, unchanged, to each handler's
        /// HandleInsertOrUpdate in a fixed sequence. This class does not filter the list; picking
        /// out the records of its own type is left to each handler. Nothing here is caught or
        /// awaited. An exception thrown by one handler call ends the method, and the handlers after
        /// it are not called for this batch.
        /// </summary>
        public void ProcessInsertOrUpdateRecords(List<IImportResultItem> fenritixExports, long lastImportedId, bool isInitialImport)
        {
            // Several handlers run before the item handler: users, item groups, subgroups, brands,
            // tags, VAT groups, price lines and item form schemas. The item handler in turn runs
            // before locations, devices and floors. Moving a handler changes which records the
            // earlier handlers have already processed when a later one runs.
            _userImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemSubGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemBrandImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemTagImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _vatGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _priceLineImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemFormSchemaHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _itemImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _locationImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _deviceImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _floorImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _importedSettingItemImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _deviceMenuConfigurationImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _receiptConfigurationImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _promotionSettingImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _promotionImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            // From currencies onward, the handlers run in the same order as in
            // ProcessDeleteRecords.
            _currencyImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _vmrGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _vmrRateImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _airportImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _flightImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _orderImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _locationGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _packageDepositImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _cardSchemaImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _ageGroupImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
            _paymentTypeImportHandler.HandleInsertOrUpdate(fenritixExports, lastImportedId, isInitialImport);
        }

        /// <summary>
        /// Passes the same list and lastImportedId to each listed handler's HandleDelete; this path
        /// has no isInitialImport flag. As in ProcessInsertOrUpdateRecords, nothing is caught, so a
        /// throwing handler stops the remaining deletes.
        /// </summary>
        public void ProcessDeleteRecords(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            // This first block runs roughly opposite to the insert order. Promotions and their
            // settings come before floors, devices and locations, and items come before VAT
            // groups, tags, brands, subgroups, groups and users. Records handled late on insert
            // are thus handled early on delete. The price line handler is the exception: it runs
            // before the item handler on both paths.
            _promotionImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _promotionSettingImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _receiptConfigurationImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _deviceMenuConfigurationImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _importedSettingItemImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _floorImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _deviceImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _locationImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _priceLineImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _itemImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _vatGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _itemTagImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _itemBrandImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _itemSubGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _itemGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _userImportHandler.HandleDelete(fenritixExports, lastImportedId);
            // This tail keeps the insert order rather than reversing it.
            _currencyImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _vmrGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _vmrRateImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _airportImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _flightImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _orderImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _locationGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _packageDepositImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _cardSchemaImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _ageGroupImportHandler.HandleDelete(fenritixExports, lastImportedId);
            _paymentTypeImportHandler.HandleDelete(fenritixExports, lastImportedId);
        }
    }
}
