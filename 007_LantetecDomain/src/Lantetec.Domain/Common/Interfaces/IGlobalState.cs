/*
 * Holds application-wide state and settings in one observable object: device, company, location,
 * shift, users, language strings, sync status, printing, cash count, fiscal and payment options.
 * Most members are plain get/set properties. The API token and the ticket database password
 * instead go through async get and set methods. Ticket and order counters each have a get-next
 * method beside their last-value property. Sync progress reaches listeners through an event that
 * outside code fires with RaiseSynchronizationStateChanged. SaveSettingsAsync is declared
 * separately from the setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Base.Models;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>
    /// Extends INotifyPropertyChanged, so bound views can follow setting changes when the
    /// implementation raises PropertyChanged for them.
    /// </summary>
    public interface IGlobalState : INotifyPropertyChanged
    {
        Task<bool> CheckIsRegistered();
        /// <summary>
        /// The token is read and written asynchronously, unlike the plain properties, so callers
        /// must await it and cannot bind to it.
        /// </summary>
        Task<string> GetApiToken();
        Task SetApiToken(string apiToken);
        DateTime? LastSyncDate { get; set; }
        User LoggedUser { get; set; }
        /// <summary>
        /// This list is get-only and sits beside the single LoggedUser. Callers cannot assign a new
        /// list, so UpdateLoggedUsers is the declared way to refresh it.
        /// </summary>
        List<User> LoggedUsers { get; }
        void UpdateLoggedUsers();
        string WebUrl { get; set; }
        int ShiftId { get; set; }
        DateTime? ShiftStart { get; set; }
        DateTime? LoginTime { get; set; }
        int LastTicketNumber { get; set; }
        int LastOrderNumber { get; set; }
        string TID { get; set; }
        /// <summary>
        /// Gives the next ticket number through a method call, while LastTicketNumber is the
        /// separately settable stored value. GetNextOrderNumber plays the same role for
        /// LastOrderNumber.
        /// </summary>
        int GetNextTicketNumber();
        int GetNextOrderNumber();
        string SelectedLanguageCode { get; set; }
        List<LanguageItem> Languages { get; }
        Dictionary<string, string> Dictionary { get; }
        /// <summary>
        /// Takes a defaultValue together with the key, so every caller supplies its own fallback
        /// text. SetDictionaryValues loads many pairs at once.
        /// </summary>
        string GetDictionaryValue(string keyName, string defaultValue);
        void SetDictionaryValues(Dictionary<string, string> keyValuePairs);
        int LocationId { get; set; }
        int? DefaultPriceLineId { get; set; }
        string AppName { get; set; }
        string Environment { get; set; }
        bool IsCashDrawerEnabled { get; set; }
        int DeviceId { get; set; }
        string DeviceName { get; set; }
        long DeviceNumber { get; set; }
        int CompanyId { get; set; }
        string CompanyName { get; set; }
        SyncTypeEnum SyncType { get; set; }
        Handedness Handedness { get; set; }
        bool Synchronizing { get; set; }
        /// <summary>
        /// An event can only be raised inside its implementing class, so
        /// RaiseSynchronizationStateChanged lets other code report SyncProgress to subscribers.
        /// </summary>
        event EventHandler<SyncProgress> SynchronizationStateChanged;
        void RaiseSynchronizationStateChanged(SyncProgress progress);
        bool IsProcessing { get; set; }
        string LogUrl { get; set; }
        string CurrentScreen { get; set; }
        string LocationName { get; set; }
        decimal? Longitude { get; set; }
        decimal? Latitude { get; set; }
        bool IsEnabledChangeLocation { get; set; }
        /// <summary>
        /// Get-only, like RestaurantMode, Location, IsProxy, IsAirportMode and FallbackPriceLine:
        /// callers can read these but cannot assign them.
        /// </summary>
        bool IsEnabledEkasa { get; }
        string ModelName { get; set; }
        long LastSyncId { get; set; }
        /// <summary>
        /// Declared separately from the setters; setting a property here is not declared to store
        /// anything on its own.
        /// </summary>
        Task SaveSettingsAsync();
        bool IsOffline { get; set; }
        bool RestaurantMode { get; }
        Location Location { get; }
        DateTime StartTime { get; set; }
        DeviceDisplayModeEnum DeviceDisplayMode { get; set; }
        List<EnumItem<SaleModeEnum>> SaleModes { get; }
        List<EnumItem<Handedness>> Handednesses { get; }
        SaleModeEnum SaleMode { get; set; }
        /// <summary>
        /// The same SolutionConfig type that IGlobalStateConfig exposes, get-only here.
        /// </summary>
        Domain.Configuration.SolutionConfig SolutionConfig { get; }
        BackofficeSettings Backoffice { get; }
        string ScaleDeviceName { get; set; }
        string DrawerDeviceName { get; set; }
        string KitchenPrinterDevice { get; set; }
        string MobileWebApiUrl { get; set; }
        bool UseSecondDeviceService { get; set; }
        bool AllowReturningFromSubgroup { get; set; }
        string CapacityServiceUrl { get; set; }
        string PiggyUrl { get; set; }
        string PiggyToken { get; set; }
        bool VolumeUpDownScanner { get; set; }
        string DeviceGuid { get; set; }
        EftProviderType EftProviderType { get; set; }
        FiscalizationType FiscalizationType { get; set; }
        string FiscalizationConfiguration { get; set; }
        bool AskPrintInvoice { get; set; }
        EftReceiptMerchantCopyPrintModeEnum EftReceiptMerchantCopyPrintMode { get; set; }
        bool FirstRun { get; set; }
        int? ProxyDeviceId { get; set; }
        bool IsProxy { get; }
        string CountryISOCode { get; set; }
        string CompanyBusinessId { get; set; }
        bool AskRemarkOnHold { get; set; }
        bool AskMergeOnHold { get; set; }
        bool AskCustomerInfo { get; set; }
        ReceiptPrintingMode ReceiptPrintingMode { get; set; }
        bool IsBtnPrintReceiptBehavior { get; set; }
        int? ExternalPrinterId { get; set; }
        BrandEnum CompanyBrand { get; set; }
        bool IsEnabled { get; set; }
        string AirportCode { get; set; }
        bool IsAirportMode { get; }
        bool FallbackPriceLine { get; }
        /// <summary>
        /// These price line ids are nullable, so null can mean no id is set, which a plain int
        /// could not express.
        /// </summary>
        int? PriceLineEu { get; set; }
        int? PriceLineNeu { get; set; }
        bool GroupSaleLines { get; set; }
        CashcountModeEnum CashcountMode { get; set; }
        MultiSignOnEnum MultiSignOn { get; set; }
        bool AllowCashcountOverview { get; set; }
        EnforceEnterAmountEnum EnforceEnterAmount { get; set; }
        decimal AllowedDifference { get; set; }
        bool PrintCashcountReport { get; set; }
        CashcountEntryEnum CashcountEntry { get; set; }
        string SecondScreenImageStoreItemId { get; set; }
        string SecondScreenImageFileName { get; set; }
        bool UseVat { get; set; }
        bool CashcountSignOnReport { get; set; }
        bool IsDetailedLogEnabled { get; set; }
        int? TileRows { get; set; }
        int? TileColumns { get; set; }
        bool IsTagMenuTagAssociationRestricted { get; set; }
        string BocaTemplateFileStoreItemId { get; set; }
        string BocaTemplateFileName { get; set; }
        PaymentInfo PaymentInfo { get; set; }
        string LastVersion { get; set; }
        KitchenPolicyEnum KitchenPolicy { get; set; }
        int TilesFontSize { get; set; }
        int ReceiptRatio { get; set; }
        bool IsReceiptExpanded { get; set; }
        List<DeviceEftProvider> EftProviders { get; set; }
        int? SaleChannelId { get; set; }
        int? DefaultUserId { get; set; }
        bool PrintKitchenRemarkArea { get; set; }
        int KitchenReceiptCount { get; set; }
        /// <summary>
        /// The database password uses async get and set like the API token, rather than a property.
        /// </summary>
        Task<string> GetPosticketDatabasePassword();
        Task SetPosticketDatabasePassword(string password);
        Alvono.Base.Base.Enums.ReceiptBarcodeEnum ReceiptBarcodeMode { get; set; }
        bool UseLocalParking { get; set; }
        int? PrinterPaperWidth { get; set; }
        OrderNumberPrintingEnum OrderNumberPrinting { get; set; }
        bool Deactivated { get; set; }
    }
}
