/*
 * A stock list header tied to an item stock type, location and company, with its creator, an
 * optional confirming user, source, remark, state and lines.
 */
using Alvono.Base.Base.Enums;
using System;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class StockListDto
    {
        public int Id { get; set; }

        public int ItemStockTypeId { get; set; }

        public DateTime CreatedUtc { get; set; }

        /// <summary>
        /// Null when no confirming user is recorded.
        /// </summary>
        public int? ConfirmedByUserId { get; set; }

        public int CreatedByUserId { get; set; }

        public int LocationId { get; set; }

        public string Source { get; set; }

        public string Remark { get; set; }

        public StockListState State { get; set; }

        public int CompanyId { get; set; }

        public List<StockListLineDto> StockListLines { get; set; }
    }
}
