/*
 * Registration response with the outcome, credentials, and the device, company, location and
 * behaviour settings returned for a registered device. Apart from Success, ErrorMessage and
 * Exception, every member is a plain settable value. The two customer display image lists and
 * KeyValuePairs start empty. EftProviders and BocaTemplates start null until set.
 */
using Alvono.Base.Base.Enums;
using System;
using System.Collections.Generic;
using QuabeZo.Shared.Models;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Sync
{
    public class RegisterDeviceResult
    {
        /// <summary>
        /// Is registration successful?
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Any error occured
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Token and device identity assigned by registration.
        /// </summary>
        public string ApiToken { get; set; }

        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// DeviceNumber is a long, while DeviceId is an int.
        /// </summary>
        public long DeviceNumber { get; set; }

        public int CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string SeqUrl { get; set; }

        public string SeqApiKey { get; set; }

        public int LocationId { get; set; }

        /// <summary>
        /// Nullable, so a device can have no default user.
        /// </summary>
        public int? DefaultUserId { get; set; }

        public string LocationName { get; set; }

        public int LastShiftId { get; set; }

        public int LastTicketNumber { get; set; }

        /// <summary>
        /// Still settable, but any code that reads or writes it gets an obsolete warning pointing
        /// to the two fiscalization members.
        /// </summary>
        [Obsolete("Use FiscalizationType and FiscalizationConfiguration")]
        public bool UsePaymentTerminal { get; set; }

        public string TID { get; set; }

        public Guid Guid { get; set; }

        public FiscalizationType FiscalizationType { get; set; }

        /// <summary>
        /// Kept as a raw string and never parsed by this type.
        /// </summary>
        public string FiscalizationConfiguration { get; set; }

        public EftProviderType EftProviderType { get; set; }

        public string ExternalUrl { get; set; }
        public string CountryISOCode { get; set; }
        public string CompanyBusinessId { get; set; }

        public ReceiptPrintingMode ReceiptPrintingMode { get; set; }
        /// <summary>
        /// Nullable, so the result can say that no external printer is set.
        /// </summary>
        public int? ExternalPrinterId { get; set; }

        public BrandEnum CompanyBrand { get; set; }
        public SaleModeEnum SaleMode { get; set; }
        public bool AskRemarkOnHold { get; set; }
        public bool AskMergeOnHold { get; set; }
        public bool AskPrintInvoice { get; set; }
        public EftReceiptMerchantCopyPrintModeEnum PrintMerchantCopyMode { get; set; }
        public bool AskCustomerInfo { get; set; }

        public bool IsEnabled { get; set; } // Is the device enabled in backoffice device settings

        public string AirportCode { get; set; }

        /// <summary>
        /// Both price line ids are nullable, so either one may be absent.
        /// </summary>
        public int? PriceLineEu { get; set; }
        public int? PriceLineNeu { get; set; }
        public bool GroupSaleLines { get; set; }
        public CashcountModeEnum CashcountMode { get; set; }
        public MultiSignOnEnum MultiSignOn { get; set; }

        public bool AllowCashcountOverview { get; set; }

        public EnforceEnterAmountEnum EnforceEnterAmount { get; set; }

        public decimal AllowedDifference { get; set; }

        public bool PrintCashcountReport { get; set; }

        public CashcountEntryEnum CashcountEntry { get; set; }

        public string SecondScreenImageStoreItemId { get; set; }

        public string SecondScreenImageFileName { get; set; }

        public bool UseVat { get; set; }

        public bool TagMenuRestrictTagAssociation { get; set; }

        public KitchenPolicyEnum KitchenPolicy { get; set; }
        /// <summary>
        /// Can carry a captured failure alongside ErrorMessage.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// Starts null, unlike the customer display image lists below.
        /// </summary>
        public List<DeviceEftProvider> EftProviders { get; set; }
        public bool PrintKitchenRemarkArea { get; set; }
        public int KitchenReceiptCount { get; set; }
        public string MobileDbPassword { get; set; }

        public ReceiptBarcodeEnum ReceiptBarcodeMode { get; set; }

        public string BocaTemplateFileStoreItemId { get; set; }
        public string BocaTemplateFileName { get; set; }
        public string Environment { get; set; }

        public int LastOrderNumber { get; set; }

        public OrderNumberPrintingEnum OrderNumberPrintingPolicy { get; set; }

        public bool UseLocalParking { get; set; }

        public List<BocaTemplate> BocaTemplates { get; set; }

        /// <summary>
        /// FreeText1 to FreeText10 are ten separate string properties, with one optional Guid
        /// beside them.
        /// </summary>
        public Guid? FreeTextGuid { get; set; }

        public string FreeText1 { get; set; }

        public string FreeText2 { get; set; }

        public string FreeText3 { get; set; }

        public string FreeText4 { get; set; }

        public string FreeText5 { get; set; }

        public string FreeText6 { get; set; }

        public string FreeText7 { get; set; }

        public string FreeText8 { get; set; }

        public string FreeText9 { get; set; }

        public string FreeText10 { get; set; }

        public PiggyConfiguration PiggyConfiguration { get; set; }

        public bool RunInWindow { get; set; }

        public bool ShowCursor { get; set; }

        public AskDiscountRemarkEnum AskDiscountRemark { get; set; }

        public AskDepositRemarkEnum AskDepositRemark { get; set; }

        public NumericInputFormatEnum NumericInputFormat { get; set; }

        public int? InvoicePrintingPos { get; set; }

        /// <summary>
        /// Starts as an empty list, so readers can enumerate it unless a caller or deserializer
        /// assigns null.
        /// </summary>
        public List<CustomerDisplayImage> CustomerDisplaySaleImages { get; set; } = new List<CustomerDisplayImage>();

        public List<CustomerDisplayImage> CustomerDisplayIdleImages { get; set; } = new List<CustomerDisplayImage>();

        /// <summary>
        /// Starts as an empty dictionary that uses the default case-sensitive comparison of string
        /// keys.
        /// </summary>
        public Dictionary<string, string> KeyValuePairs { get; set; } = new Dictionary<string, string>();

        public int CustomerDisplayImageChangeInterval { get; set; }

        public bool EmailingEnabled { get; set; }

        /// <summary>
        /// The setter is internal, so only code in this assembly can assign this directly.
        /// </summary>
        public KitchenDistributionPolicy KitchenDistributionPolicy { get; internal set; }
    }
}
