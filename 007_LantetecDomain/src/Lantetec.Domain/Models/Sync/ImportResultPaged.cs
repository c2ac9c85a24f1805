/*
 * Import result that adds total and remaining record counts for paged imports.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class ImportResultPaged : IImportResultPaged
    {
        public int LastExportRecId { get; set; }
        public IList<IImportResultItem> Items { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
        public int TotalRecords { get; set; }
        public int RemainingRecords { get; set; }
        /// <summary>
        /// 25 remaining of 100 gives 0.75, and none remaining gives 1. With TotalRecords 0 and
        /// records remaining, the double division yields negative infinity instead of throwing.
        /// </summary>
        public double Progress => RemainingRecords == 0 ? 1 : 1 - (Convert.ToDouble(RemainingRecords) / Convert.ToDouble(TotalRecords));
    }
}
