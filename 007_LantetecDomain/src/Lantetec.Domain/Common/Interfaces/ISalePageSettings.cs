/*
 * Layout and printing settings for the sale page: tile grid size, display mode, menu sizes, second
 * screen size and font scale, and printer character width, paper width and font size. The nullable
 * members can be left unset, which plain int, bool and double cannot express. Several members are
 * get-only.
 */
using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.Interfaces
{
    public interface ISalePageSettings
    {
        int TileRows { get; set; }
        int TileColumns { get; set; }
      
        DeviceDisplayModeEnum? DeviceDisplayMode { get; set; }
        bool? ShowButtonsSaleLine { get; set; }
        bool? ShowExpandedTileMenu { get; set; }
        int? TileMenuHeightMin { get; }
        int? TileMenuHeightMax { get; }
        double? MenuItemHeight { get; }

        bool? IgnoreSecondScreen { get; }
        string SecondDisplayName { get; }
        double? RightMenuWidth { get; set; }
        double? LeftMenuWidth { get; set; }
        double? SecondScreenDisplayWidth { get; set; }
        double? SecondScreenDisplayHeight { get; set; }
        double? SecondScreenFontScaleFactor { get; set; }

        int PrintWidthInChars { get; set; }
        int PrinterPaperWidthMillimeters { get; set; }
        int PrinterFontSize { get; set; }
    }
}
