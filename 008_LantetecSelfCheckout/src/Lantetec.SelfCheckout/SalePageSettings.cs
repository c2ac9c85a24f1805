/*
 * Holds the sale page and printer layout values as a plain settable bag. A nullable member left
 * out of the config stays null, so a reader can tell "not set" from a real value. The plain int
 * members fall back to 0 instead.
 */
using Alvono.Base.Common.Enums;
using Lantetec.Domain.Interfaces;

namespace Lantetec.SelfCheckout
{
    /// <summary>The sale page's layout settings, read from config.json (ConfigurationJSON.SalePageSettings).</summary>
    public class SalePageSettings : ISalePageSettings
    {
        /// <summary>
        /// Tile counts and printer values are not nullable: an absent entry reads as 0.
        /// </summary>
        public int TileRows { get; set; }
        public int TileColumns { get; set; }
        public DeviceDisplayModeEnum? DeviceDisplayMode { get; set; }
        public bool? ShowButtonsSaleLine { get; set; }
        public bool? ShowExpandedTileMenu { get; set; }
        public int? TileMenuHeightMin { get; set; }
        public int? TileMenuHeightMax { get; set; }
        public double? MenuItemHeight { get; set; }
        public bool? IgnoreSecondScreen { get; set; }
        public string SecondDisplayName { get; set; }
        public double? RightMenuWidth { get; set; }
        public double? LeftMenuWidth { get; set; }
        public double? SecondScreenDisplayWidth { get; set; }
        public double? SecondScreenDisplayHeight { get; set; }
        public double? SecondScreenFontScaleFactor { get; set; }
        public int PrintWidthInChars { get; set; }
        public int PrinterPaperWidthMillimeters { get; set; }
        public int PrinterFontSize { get; set; }
    }
}
