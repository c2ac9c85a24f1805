/*
 * Paged import result that adds total and remaining record counts to the returned items and
 * derives a completion fraction from them.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Sync
{
    public class ImportResultPaged
    {
        public int LastExportRecId { get; set; }
        public IList<ImportResultItem> Items { get; set; } = new List<ImportResultItem>();
        public int TotalRecords { get; set; } 
        public int RemainingRecords { get; set; } 

        public double Progress
        {
            get
            {
                // Zero remaining counts as complete, even when TotalRecords is zero. Otherwise, 25
                // remaining of 100 gives 1 - 0.25 = 0.75.
                if (RemainingRecords == 0)
                {
                    return 1d;
                }

                double remaining = (double) RemainingRecords;
                double total = (double) TotalRecords;
                return (1 - remaining / total);
            }
        }
    }
}
