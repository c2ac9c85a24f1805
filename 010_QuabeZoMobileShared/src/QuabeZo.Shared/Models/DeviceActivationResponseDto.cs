/*
 * Holds the back office's reply to a device activation as three plain data classes: the reply
 * itself, the payment providers configured for the device, and the company settings nested inside
 * the reply. None of them has logic; every member is a settable property for a serializer to fill.
 * CompanySettings starts as an empty CompanySettingsDto, so it is not null when the reply omits
 * it, unless it is explicitly set to null. EftProviders and all strings start null, so callers
 * check them before use.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Common.Enums;

namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// The back office's answer to a device activation (DeviceActivations/activate/{code}): the device, its company and
    /// location, the token the device sends with every later call, and the company's settings; ErrorMessage when refused.
    /// </summary>
    public class DeviceActivationResponseDto
    {
        public string ErrorMessage { get; set; }
        public string ApiToken { get; set; }
        public bool IsEnabled { get; set; }
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyBusinessId { get; set; }
        public BrandEnum CompanyBrand { get; set; }
        public string CountryISOCode { get; set; }
        /// <summary>
        /// Nullable ids here and on ProxyDeviceId and ExternalPrinterId let the reply leave the
        /// device without a default user, proxy device or external printer.
        /// </summary>
        public int? DefaultUserId { get; set; }
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public int? ProxyDeviceId { get; set; }
        public string ProxyDeviceIp { get; set; }
        /// <summary>
        /// DeviceNumber is a long, while DeviceId and the last shift, ticket and order numbers are
        /// ints.
        /// </summary>
        public long DeviceNumber { get; set; }
        public Guid Guid { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public int LastShiftId { get; set; }
        public int LastTicketNumber { get; set; }
        public int LastOrderNumber { get; set; }
        public string SeqUrl { get; set; }
        public string SeqKey { get; set; }
        public bool UsePaymentTerminal { get; set; }
        public string TID { get; set; }
        public FiscalizationType FiscalizationType { get; set; }
        public string FiscalizationConfiguration { get; set; }
        public EftProviderType EftProvider { get; set; }
        /// <summary>
        /// Starts null, unlike CompanySettings below, so a reply with no providers can leave it
        /// null rather than empty.
        /// </summary>
        public List<DeviceEftProviderDto> EftProviders { get; set; }
        public string ExternalUrl { get; set; }
        public int? ExternalPrinterId { get; set; }
        public string MobileDbPassword { get; set; }
        public CompanySettingsDto CompanySettings { get; set; } = new CompanySettingsDto();
    }

    /// <summary>
    /// One payment provider entry for the device; Configuration is an opaque string that nothing
    /// here parses.
    /// </summary>
    public class DeviceEftProviderDto
    {
        public int Id { get; set; }
        public EftProviderType ProviderType { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }
    }

    /// <summary>The company's settings as the activation carries them (enums as their numbers).</summary>
    public class CompanySettingsDto
    {
        /// <summary>
        /// ReceiptPrintingMode, SaleMode, PrintMerchantCopyMode, CashcountMode, KitchenPolicy and
        /// ReceiptBarcodeMode are plain ints, so any number is accepted here without a range check.
        /// </summary>
        public int ReceiptPrintingMode { get; set; }
        /// <summary>
        /// Unlike the int modes around it, this setting and OrderNumberPrintingPolicy are typed as
        /// enums.
        /// </summary>
        public Alvono.Base.Base.Enums.KitchenDistributionPolicy KitchenDistributionPolicy { get; set; }
        public int SaleMode { get; set; }
        public bool AskRemarkOnHold { get; set; }
        public bool AskMergeOnHold { get; set; }
        public bool AskPrintInvoice { get; set; }
        public int PrintMerchantCopyMode { get; set; }
        public bool AskCustomerInfo { get; set; }
        public string AirportCode { get; set; }
        /// <summary>
        /// Nullable, so either price line can be left unset.
        /// </summary>
        public int? PriceLineEu { get; set; }
        public int? PriceLineNeu { get; set; }
        public bool GroupSaleLines { get; set; }
        public string SecondScreenImageStoreItemId { get; set; }
        public string SecondScreenImageFileName { get; set; }
        public bool UseVat { get; set; }
        public decimal AllowedDifference { get; set; }
        public int CashcountMode { get; set; }
        public bool TagMenuRestrictTagAssociation { get; set; }
        public int KitchenPolicy { get; set; }
        public bool PrintKitchenRemarkArea { get; set; }
        public int KitchenReceiptCount { get; set; }
        public int ReceiptBarcodeMode { get; set; }
        public string BocaTemplateFileStoreItemId { get; set; }
        public string BocaTemplateFileName { get; set; }
        public OrderNumberPrintingEnum OrderNumberPrintingPolicy { get; set; }
        public bool UseLocalParking { get; set; }
    }
}
