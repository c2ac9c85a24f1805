/*
 * Keys for POS settings, numbered 1 to 7; the default 0 matches no setting.
 */
namespace Alvono.Base.Enum
{
    public enum PosSettingsEnum
    {
        CanSplitCart = 1,
        /// <summary>
        /// Tile menu column counts are stored separately for portrait and landscape.
        /// </summary>
        TileMenuColumnsCountPortrait = 2,
        TileMenuColumnsCountLandscape = 3,
        ShowExpandedTileMenu = 4,
        ShowButtonsSaleLine = 5,
        DeviceDisplayMode = 6,
        CanOfflineRefund = 7,
    }
}
