/*
 * Reads imported POS settings from a cache keyed by the setting's key string and turns their text
 * values into booleans and an enum. A missing setting falls back to a default: true for split cart
 * and offline refund, false for the two display flags, and Phone for the display mode.
 */
using System;
using Alvono.Base.Common.Enums;
using Alvono.Base.Enum;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ImportedSettingItemRepository : CachedSqliteRepository<ImportedSettingItem, string>, IImportedSettingItemRepository
    {
        private ISalePageSettings _salePageSettings;

        public ImportedSettingItemRepository(IDatabaseService databaseService, ISalePageSettings salePageSettings)
            : base(databaseService, si => si.Key)
        {
            _salePageSettings = salePageSettings;
        }

        public bool CanSplitCart()
        {
            // Convert.ToBoolean on a string accepts "true" or "false" in any case and throws
            // FormatException for any other text.
            return Convert.ToBoolean(Get(PosSettingsEnum.CanSplitCart.ToString())?.Value ?? "true");
        }

        public bool CanOfflineRefund()
        {
            return Convert.ToBoolean(Get(PosSettingsEnum.CanOfflineRefund.ToString())?.Value ?? "true");
        }

        public ISalePageSettings GetSalePageSettings()
        {
            // The injected settings object itself is updated and returned, so each call writes
            // into the same instance.
            var result = _salePageSettings;
            result.ShowExpandedTileMenu =
                Convert.ToBoolean(Get(PosSettingsEnum.ShowExpandedTileMenu.ToString())?.Value ?? "false");
            result.ShowButtonsSaleLine = Convert.ToBoolean(Get(PosSettingsEnum.ShowButtonsSaleLine.ToString())?.Value ?? "false");
            // Enum.Parse here is case-sensitive and throws when the stored text is not a
            // DeviceDisplayModeEnum name.
            result.DeviceDisplayMode =
                (DeviceDisplayModeEnum)Enum.Parse(typeof(DeviceDisplayModeEnum),
                Get(PosSettingsEnum.DeviceDisplayMode.ToString())?.Value ?? "Phone");
            return result;
        }
    }
}
