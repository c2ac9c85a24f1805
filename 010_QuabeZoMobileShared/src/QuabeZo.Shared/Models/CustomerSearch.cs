namespace QuabeZo.Shared.Models
{
    /// <summary>A customer search in the back office (customers/search).</summary>
    public class CustomerSearch
    {
        public string SearchTerm { get; set; }
    }

    /// <summary>A sale of a customer (customers/{id}/sales).</summary>
    public class CustomerSale
    {
        public Guid Guid { get; set; }
        public int TicketNumber { get; set; }
        public DateTime DateTimeUtc { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
