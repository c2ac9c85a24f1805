/*
 * Sale item types; values skip from Retail at 1 to Tourism at 5.
 */
namespace Alvono.Base.SaleModel;

public enum SaleItemTypes
{
    Undefined = 0,
    Retail = 1,
    Tourism = 5
}
