using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Enum;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Extensions
{
    public static class ImportResultItemExtensions
    {
        /// <summary>The records of the export feed of one record type, in feed order.</summary>
        public static IEnumerable<IImportResultItem> FilterByType(this IEnumerable<IImportResultItem> items, FenritixExportRecordType recordType)
        {
            return items.Where(x => x.BosRecordType == recordType);
        }

        /// <summary>The records that belong to a device: their key is the device's id.</summary>
        public static IEnumerable<IImportResultItem> FilterByDeviceId(this IEnumerable<IImportResultItem> items, int deviceId)
        {
            return items.Where(x => x.BosRecordKey == deviceId);
        }
    }
}
