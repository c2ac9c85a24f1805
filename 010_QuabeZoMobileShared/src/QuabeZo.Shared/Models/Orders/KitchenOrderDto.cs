using System;
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket;

namespace QuabeZo.Shared.Models.Orders
{
    /// <summary>An order as a till sends it to a kitchen screen: the sale, its table and remark, and the lines to prepare.</summary>
    public class KitchenOrderDto
    {
        public long OrderId { get; set; }
        public string OrderNumber { get; set; }
        public OrderState OrderState { get; set; }
        public Guid SaleGuid { get; set; }
        public string SaleData { get; set; }
        public string TableName { get; set; }
        public string Remark { get; set; }
        public DateTime Created { get; set; }
        public List<KitchenOrderLineDto> OrderLines { get; set; } = new List<KitchenOrderLineDto>();
    }

    public class KitchenOrderLineDto
    {
        public int Id { get; set; }
        public Guid LineGuid { get; set; }
        public string ItemDescription { get; set; }
        public Guid ItemGuid { get; set; }
        public decimal Qty { get; set; }
        public List<List<PosTicketFormData>> FormDataPerUnit { get; set; }
        public PosTicketOrderKitchenState State { get; set; }
    }
}
