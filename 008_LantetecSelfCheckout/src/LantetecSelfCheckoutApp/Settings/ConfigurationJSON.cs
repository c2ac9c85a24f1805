/*
 * Holds application settings as settable properties with no logic of its own. Most value-type
 * settings are nullable, so an unset value stays null and can be told apart from false or zero.
 * The System import supplies UInt64, and Lantetec.Domain.Models supplies SalePageSettings.
 */
using System;
using Lantetec.Domain.Models;

namespace Lantetec.SelfCheckout
{
    public class ConfigurationJSON
    {
        public string ApiKey { get; set; }
        public string SelectedLanguageCode { get; set; }
        public string WebUrl { get; set; }
        public string[] TypesToSyncVeltaZa { get; set; }
        /// <summary>
        /// These three flags and BatchSize are null when unset, so any reader must pick its own
        /// default.
        /// </summary>
        public bool? BulkInsert { get; set; }
        public bool? BulkUpdate { get; set; }
        public bool? BulkDelete { get; set; }
        public int? BatchSize { get; set; }
        public string ActivationScan { get; set; }
        public int? SyncIntervalSec { get; set; }
        public string WebAdminUrl { get; set; }
        public string LogUrl { get; set; }
        public string LogToken { get; set; }
        public bool? LogToFile { get; set; }
        public string Environment { get; set; }
        public bool? EnableTimeMachine { get; set; }
        public bool? EnableMessaging { get; set; }
        public int? GpsIntervalSec { get; set; }
        public bool? GpsNotifyWhenChanged { get; set; }
        public string MessageConnectionString { get; set; }
        public bool? Ekasa { get; set; }
        public SalePageSettings SalePageSettings { get; set; }
        /// <summary>
        /// UInt64 is the same type as ulong, so negative limits cannot be stored.
        /// </summary>
        public UInt64? FreeStorageSpaceLimitInMb { get; set; }
        public UInt64? BatteryCapacityLimitPercentage { get; set; }
        public string SaleMode { get; set; }
        public string MobileWebApiUrl { get; set; }
        public bool? UseSecondDeviceService { get; set; }
        public string CapacityServiceUrl { get; set; }
        public string KitchenWebApiurl { get; set; }
    }
}
