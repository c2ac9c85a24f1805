/*
 * Async contract that adds a SaleItem to a Sale as a SaleLine, with an optional barcode, edit flag
 * and price, plus a lookup of an invoice Item.
 */
#region

using System.Threading.Tasks;
using Alvono.SaleModel;
using Lantetec.Domain.Data.Partial;

#endregion

namespace Lantetec.Domain.Services;

public interface IAddItemToSaleService
{
    Task<SaleLine> AddItemToSale(SaleItem item, Sale sale, string barcode = null, bool editing = false,
        SaleItemPrice price = null);

    Task<Item> GetInvoiceItem();
}
