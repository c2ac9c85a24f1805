/*
 * Property bag for device configuration values: fiscalization settings, default ids, image ids,
 * display flags and sync and shift state. It has no behaviour; the two image-id lists start empty,
 * so they are null only if set to null, while the other reference properties start null.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Models
{
    /// <summary>
    /// Declared without an access modifier, so only this assembly can use it.
    /// </summary>
    class LantetecConfiguration
    {
        public string Fiscalization { get; set; }
        public int FiscalizationType { get; set; }
        public int? DefaultPriceLineId { get; set; }
        public int? DefaultPricelineId { get; set; }
        public object ExternalUrl { get; set; }
        public object ProxyDeviceId { get; set; }
        public int? ExternalPrinterId { get; set; }
        public object SecondScreenImageStorageItemId { get; set; }
        public int? DefaultUserId { get; set; }
        public int? SaleChannelId { get; set; }
        public bool ShowCursor { get; set; }
        public bool RunInWindow { get; set; }
        public object SaleScreenImageStorageItemId { get; set; }
        public int? InvoicePrintingPos { get; set; }
        public int? LastSyncDate { get; set; }
        public int? LastSyncId { get; set; }
        public int LastTicketNumber { get; set; }
        public List<string> CustomerDisplaySaleImageIds { get; set; } = new List<string>();
        public List<string> CustomerDisplayIdleImageIds { get; set; } = new List<string>();
        public int? ShiftId { get; set; }
        public int? UserId { get; set; }
        public object CustomerDisplaySaleBackgroundImageIds { get; set; }
    }
}
