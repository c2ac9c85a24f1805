/*
 * Registration result that extends ISyncResult with the API token, the device, company and
 * location identity, last shift, ticket and order numbers, fiscalization and Eft provider
 * settings, and printing, cashcount, kitchen and second screen options for the device.
 */
using System;
using System.Collections.Generic;

using Alvono.Base.Common.Enums;
using Alvono.Base.Enum;
using Lantetec.Domain.Models;

#pragma warning disable 618

namespace Lantetec.Domain.Sync
{
    public interface IRegisterDeviceResult : ISyncResult
    {
        string ApiToken { get; set; }

        Dictionary<string, string> KeyValuePairs { get; set; }

        int DeviceId { get; set; }

        /// <summary>
        /// Nullable, so a registration may come back without a default user.
        /// </summary>
        int? DefaultUserId { get; set; }

        string DeviceName { get; set; }

        long DeviceNumber { get; set; }

        int CompanyId { get; set; }

        string CompanyName { get; set; }

        string SeqUrl { get; set; }

        string SeqApiKey { get; set; }

        int LocationId { get; set; }

        string LocationName { get; set; }

        int LastShiftId { get; set; }

        int LastTicketNumber { get; set; }

        [Obsolete("Use FiscalizationType and FiscalizationConfiguration")]
        bool UsePaymentTerminal { get; set; }

        string TID { get; set; }

        /// <summary>
        /// Guid-typed identifier, kept separate from the int DeviceId and the long DeviceNumber.
        /// </summary>
        Guid Guid { get; set; }

        FiscalizationType FiscalizationType { get; set; }

        string FiscalizationConfiguration { get; set; }

        EftProviderType EftProviderType { get; set; }

        string ExternalUrl { get; set; }

        string CountryISOCode { get; set; }

        string CompanyBusinessId { get; set; }

        /// <summary>
        /// Nullable like DefaultUserId, PriceLineEu and PriceLineNeu, so null is a valid value
        /// here.
        /// </summary>
        int? ExternalPrinterId { get;set; }
        ReceiptPrintingMode ReceiptPrintingMode { get; set; }
        BrandEnum CompanyBrand { get; set; }
        SaleModeEnum SaleMode { get; set; }

        bool AskRemarkOnHold { get; set; }

        bool AskMergeOnHold { get; set; }

        bool AskPrintInvoice { get; set; }

        EftReceiptMerchantCopyPrintModeEnum PrintMerchantCopyMode { get; set; }

        bool AskCustomerInfo { get; set; }

        bool IsEnabled { get; set; }

        string AirportCode { get; set; }

        int? PriceLineEu { get; set; }

        int? PriceLineNeu { get; set; }

        bool GroupSaleLines { get; set; }

        CashcountModeEnum CashcountMode { get; set; }
        MultiSignOnEnum MultiSignOn { get; set; }

        bool AllowCashcountOverview { get; set; }
        EnforceEnterAmountEnum EnforceEnterAmount { get; set; }

        /// <summary>
        /// Held as decimal, which keeps fractional amounts exact.
        /// </summary>
        decimal AllowedDifference { get; set; }

        bool PrintCashcountReport { get; set; }

        CashcountEntryEnum CashcountEntry { get; set; }

        string SecondScreenImageStoreItemId { get; set; }

        string SecondScreenImageFileName { get; set; }

        bool UseVat { get; set; }

        bool TagMenuRestrictTagAssociation { get; set; }

        KitchenPolicyEnum KitchenPolicy { get; set; }

        /// <summary>
        /// A list, so a device can receive several DeviceEftProvider entries besides the single
        /// EftProviderType.
        /// </summary>
        List<DeviceEftProvider> EftProviders { get; set; }

        bool PrintKitchenRemarkArea { get; set; }

        int KitchenReceiptCount { get; set; }

        string MobileDbPassword { get; set; }

        /// <summary>
        /// Fully qualified because its enum lives in Alvono.Base.Base.Enums, which this file does
        /// not import.
        /// </summary>
        Alvono.Base.Base.Enums.ReceiptBarcodeEnum ReceiptBarcodeMode { get; set; }

        string BocaTemplateFileStoreItemId { get; set; }

        string BocaTemplateFileName { get; set; }

        int LastOrderNumber { get; set; }

        OrderNumberPrintingEnum OrderNumberPrintingPolicy { get; set; }

        bool UseLocalParking { get; set; }
    }
}
