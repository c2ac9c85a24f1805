namespace Lantetec.Domain.Ticketing
{
    // a Tickethub reseller as TickethubOfflineOrderService maps it and OrderService offers it for an offline order
    public class ResellerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CompanyId { get; set; }
        public string CompanyCode { get; set; }
        public bool IsOffline { get; set; }
        public bool IsPrepayment { get; set; }
        public string ResellerTypeName { get; set; }

        public override string ToString() => $"{Id} {Name} ({ResellerTypeName})";
    }
}
