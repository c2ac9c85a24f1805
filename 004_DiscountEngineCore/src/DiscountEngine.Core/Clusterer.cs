/*
 * Works on indices: each promotion's lines are found with relates, and any cluster already sharing
 * one of those lines is merged into it, so clusters never share a line. Lines no promotion relates
 * to become line-only clusters, and RemoveHalfEmpty then drops every cluster missing either side.
 */
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;

namespace DiscountEngine.Core
{
    public enum ClusteringType
    {
        RemoveHalfEmpty
    }

    public enum SaleLineOrdering
    {
        PriceDescending
    }

    /// <summary>
    /// Splits promotions and sale lines into independent groups: a promotion and a line that relate, and
    /// promotions that share a line, fall into the same cluster.
    /// </summary>
    public static class Clusterer
    {
        public static List<(List<SalePromotion> First, List<SaleLine> Second)> Cluster(IEnumerable<SalePromotion> promotions, List<SaleLine> saleLines, Func<SalePromotion, SaleLine, bool> relates, ClusteringType clusteringType)
        {
            var promotionList = promotions.ToList();
            var clusters = new List<(SortedSet<int> Promotions, SortedSet<int> Lines)>();
            for (int p = 0; p < promotionList.Count; p++)
            {
                // Example: P0 relates to lines {0,1} and P1 to {2}, giving two clusters. P2
                // relates to {1,2}, overlaps both, and merges everything into one cluster:
                // promotions {0,1,2}, lines {0,1,2}.
                var merged = (Promotions: new SortedSet<int> { p }, Lines: new SortedSet<int>(Enumerable.Range(0, saleLines.Count).Where(i => relates(promotionList[p], saleLines[i]))));
                // ToList takes a snapshot, since clusters is changed inside the loop.
                foreach (var joined in clusters.Where(c => c.Lines.Overlaps(merged.Lines)).ToList())
                {
                    merged.Promotions.UnionWith(joined.Promotions);
                    merged.Lines.UnionWith(joined.Lines);
                    clusters.Remove(joined);
                }
                clusters.Add(merged);
            }

            // A promotion with no related lines has empty Lines, overlaps nothing and stays a
            // promotion-only cluster.
            foreach (var lone in Enumerable.Range(0, saleLines.Count).Where(i => !clusters.Any(c => c.Lines.Contains(i))).ToList())
            {
                clusters.Add((new SortedSet<int>(), new SortedSet<int> { lone }));
            }

            // The sorted index sets keep the promotions and lines of each cluster in their input
            // order.
            var result = clusters.Select(c => (First: c.Promotions.Select(p => promotionList[p]).ToList(), Second: c.Lines.Select(i => saleLines[i]).ToList()));
            if (clusteringType == ClusteringType.RemoveHalfEmpty)
            {
                result = result.Where(c => c.First.Any() && c.Second.Any());
            }

            return result.ToList();
        }
    }
}
