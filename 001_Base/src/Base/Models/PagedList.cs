/*
 * One page of items with the total count across all pages; Items starts empty.
 */
using System.Collections.Generic;

namespace Alvono.Base.Models
{
    public class PagedList<T>
    {
        public int TotalCount { get; set; }
        public IList<T> Items { get; set; } = new List<T>();
    }
}
