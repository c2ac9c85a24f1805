/*
 * Stored row keyed by UnknownProductId that holds a name, barcode and price together with
 * sub-group, VAT group, sale line and company ids; the sub-group and VAT group objects are not
 * persisted.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class UnknownItem
    {
        [PrimaryKey]
        public int UnknownProductId { get; set; }

        public string Name { get; set; }

        public long ItemSubGroupId { get; set; }

        [Ignore]
        public virtual Partial.ItemSubGroup ItemSubGroup { get; set; }

        public string Barcode { get; set; }

        public decimal Price { get; set; }

        public int VatGroupId { get; set; }

        [Ignore]
        public virtual VatGroup VatGroup { get; set; }

        public int SaleLineId { get; set; }

        public int CompanyId { get; set; }
    }
}
