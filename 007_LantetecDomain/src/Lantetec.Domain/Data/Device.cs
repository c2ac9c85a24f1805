/*
 * Defines the device record kept in SQLite and the company settings that travel with it. Scalar
 * properties become columns; the properties marked Ignore (location, app configuration JSON, EFT
 * providers, company settings) are not stored with the row and hold values only when filled in
 * memory, such as by the device import.
 */
using System.Collections.Generic;
using Alvono.Base.Common.Enums;
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Models;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Device
    {
        /// <summary>
        /// Primary key without AutoIncrement, so the Id comes from the caller.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public long Number { get; set; }

        public string Name { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// Indexed so devices can be looked up by location; Location holds the matching object only
        /// when set.
        /// </summary>
        [Indexed]
        public int LocationId { get; set; }

        [Ignore]
        public virtual Location Location { get; set; }

        /// <summary>
        /// The same three settings also appear in the ApplicationConfiguration JSON, read as
        /// KitchenScreenApplicationConfiguration.
        /// </summary>
        public int? KitchenGroupId { get; set; }

        public int? ProxyDeviceId { get; set; }

        public bool IsKitchenScreen { get; set; }

        /// <summary>
        /// Not a column, so a device loaded back from SQLite has it null and
        /// GetApplicationConfiguration then returns null.
        /// </summary>
        [Ignore]
        public string ApplicationConfiguration { get; set; } // JSON settings of the device's app (a kitchen screen's proxy device, default user, kitchen group)

        public int? PrinterPaperWidth { get; set; }

        public string TID { get; set; }

        public int? DefaultPricelineId { get; set; }

        public int? ExternalPrinterId { get; set; }

        public int? SaleChannelId { get; set; }

        public bool IsEnabled { get; set; }

        public DeviceTypeEnum Type { get; set; }

        public string HardwareId { get; set; }

        public int? MaxCharsPerLine { get; set; }

        public SaleModeEnum SaleMode { get; set; }

        public ReceiptPrintingMode ReceiptPrintingMode { get; set; }

        public EftReceiptMerchantCopyPrintModeEnum PrintMerchantCopyMode { get; set; }

        public EftProviderType EftProvider { get; set; }

        public bool AskRemarkOnHold { get; set; }

        public bool AskMergeOnHold { get; set; }

        public bool AskPrintInvoice { get; set; }

        public bool AskCustomerInfo { get; set; }

        /// <summary>
        /// Not stored with the row; left null unless the caller fills it.
        /// </summary>
        [Ignore]
        public virtual List<DeviceEftProvider> EftProviders { get; set; }

        /// <summary>
        /// Not a column either; SQLite reads leave it null.
        /// </summary>
        [Ignore]
        public virtual DeviceCompanySettings CompanySettings { get; set; }
    }

    /// <summary>
    /// The company settings that the back office sends with a device; the device import puts them in the global state.
    /// </summary>
    public class DeviceCompanySettings
    {
        public bool GroupSaleLines { get; set; }
        public CashcountModeEnum CashcountMode { get; set; }
        public MultiSignOnEnum MultiSignOn { get; set; }
        public bool AllowCashcountOverview { get; set; }
        public EnforceEnterAmountEnum EnforceEnterAmount { get; set; }
        public decimal AllowedDifference { get; set; }
        public bool PrintCashcountReport { get; set; }
        public CashcountEntryEnum CashcountEntry { get; set; }
        public string AirportCode { get; set; }
        public string SecondScreenImageStoreItemId { get; set; }
        public string SecondScreenImageFileName { get; set; }
        public bool UseVat { get; set; }
        public bool CashcountSignOnReport { get; set; }
        public bool TagMenuRestrictTagAssociation { get; set; }
        public bool PrintKitchenRemarkArea { get; set; }
        public ReceiptBarcodeEnum ReceiptBarcodeMode { get; set; }
        public string BocaTemplateFileName { get; set; }
        public string BocaTemplateFileStoreItemId { get; set; }
        public OrderNumberPrintingEnum OrderNumberPrintingPolicy { get; set; }
        public bool UseLocalParking { get; set; }
    }
}
