using Alvono.Base.PosTicket.Enums;
using Newtonsoft.Json;
using Alvono.Base.SaleModel.DiscountEngine;

namespace Alvono.SaleModel
{
    public enum SaleLinePriceSource
    {
        Calculated = 0,
        Asked = 1,
        Selected = 2,
        Barcode = 3
    }
}
