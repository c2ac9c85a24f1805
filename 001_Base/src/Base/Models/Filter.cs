/*
 * Carries a date range, whose end may be absent, and paging values for a query.
 */
using System;

namespace Alvono.Base.Models
{
    public class Filter
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
