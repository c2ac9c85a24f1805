/*
 * Plain data for showing a sale: a title and its lines, each line with price, amount and discount
 * already formatted as text and HasDiscount flagging a discount.
 */
using System.Collections.Generic;

namespace Alvono.Forms.Models
{
    public class SaleDto
    {
        public string Title { get; set; }
        public IList<SaleLineDto> SaleLines { get; set; } = new List<SaleLineDto>();
    }

    public class SaleLineDto
    {
        public string Description { get; set; }
        public string PriceText { get; set; }
        public string AmountText { get; set; }
        public string DiscountText { get; set; }
        public bool HasDiscount { get; set; }
    }
}
