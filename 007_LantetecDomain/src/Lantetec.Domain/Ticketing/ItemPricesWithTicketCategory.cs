/*
 * Pairs a sale price and a purchase price, each with its own modification time, with the ticket
 * category they apply to.
 */
using System;

namespace Lantetec.Domain.Ticketing
{
	public class ItemPricesWithTicketCategory
	{
		public decimal Price { get; set; }
		public decimal PurchasePrice { get; set; }
		public DateTime PriceModified { get; set; }
		public DateTime PurchasePriceModified { get; set; }
		public int TicketCategoryId { get; set; }
		public string TicketCategory { get; set; }
		public int? OrderPriority { get; set; }
		public int PrintTicket { get; set; }
	}
}
