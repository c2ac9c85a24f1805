/*
 * Flat property bag describing a registered device: API token and identity, company and location,
 * shift, ticket and order counters, and payment terminal and EFT provider settings. It also covers
 * fiscalization, receipt, kitchen and second-screen options, and cash count rules. There is no
 * logic. KeyValuePairs is the only property with an initializer, so on a new instance every list
 * and string property starts null, counters start at 0 and enums start at their zero value.
 */
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Sync;
using System;
using System.Collections.Generic;
using Alvono.Base.Base.Enums;

namespace Lantetec.Domain.Models.Sync
{
    public class RegisterDeviceResult : IRegisterDeviceResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string ApiToken { get; set; }
        /// <summary>
        /// DeviceId is an int here, while RegisterDeviceRequest sends DeviceId as a string.
        /// </summary>
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public long DeviceNumber { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string SeqUrl { get; set; }
        public string SeqApiKey { get; set; }
        public int LocationId { get; set; }
        /// <summary>
        /// Nullable, so having no default user is told apart from a user id of 0.
        /// </summary>
        public int? DefaultUserId { get; set; }
        public string LocationName { get; set; }
        public int LastShiftId { get; set; }
        public int LastTicketNumber { get; set; }
        public bool UsePaymentTerminal { get; set; }
        public string TID { get; set; }
        /// <summary>
        /// Guid.Empty until assigned.
        /// </summary>
        public Guid Guid { get; set; }
        public FiscalizationType FiscalizationType { get; set; }
        public string FiscalizationConfiguration { get; set; }

        public EftProviderType EftProviderType { get; set; }

        public string ExternalUrl { get; set; }

        public string CountryISOCode { get; set; }

        public string CompanyBusinessId { get; set; }

        public ReceiptPrintingMode ReceiptPrintingMode { get; set; }

        /// <summary>
        /// Null when no external printer id is given.
        /// </summary>
        public int? ExternalPrinterId { get; set; }

        public BrandEnum CompanyBrand { get; set; }

        public SaleModeEnum SaleMode { get; set; }

        public bool AskRemarkOnHold { get; set; }

        public bool AskMergeOnHold { get; set; }

        public bool AskPrintInvoice { get; set; }

        public EftReceiptMerchantCopyPrintModeEnum PrintMerchantCopyMode { get; set; }

        public bool AskCustomerInfo { get; set; }
        public bool IsEnabled { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// No initializer, so this list stays null until set, unlike KeyValuePairs below.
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
        public string AirportCode { get; set; }
        /// <summary>
        /// Both price lines are nullable, so an unset value is null rather than 0.
        /// </summary>
        public int? PriceLineEu { get; set; }
        public int? PriceLineNeu { get; set; }
        public bool GroupSaleLines { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so lookups need no null check unless a caller assigns
        /// null over it.
        /// </summary>
        public Dictionary<string, string> KeyValuePairs { get; set; } = new Dictionary<string, string>();
        public CashcountModeEnum CashcountMode { get; set; }
        public MultiSignOnEnum MultiSignOn { get; set; }
        public bool AllowCashcountOverview { get; set; }
        public EnforceEnterAmountEnum EnforceEnterAmount { get; set; }
        /// <summary>
        /// A decimal, so a difference like 0.05 is held exactly rather than as a binary fraction.
        /// </summary>
        public decimal AllowedDifference { get; set; }
        public bool PrintCashcountReport { get; set; }
        public CashcountEntryEnum CashcountEntry { get; set; }
        public string SecondScreenImageStoreItemId { get; set; }
        public string SecondScreenImageFileName { get; set; }
        public bool UseVat { get; set; }
        public bool TagMenuRestrictTagAssociation { get; set; }
        public KitchenPolicyEnum KitchenPolicy { get; set; }

    }

}
