/*
 * An item form schema applies per unit, per product or per sale, valued 1 to 3.
 */
namespace Alvono.Base.Base.Enums;

public enum ItemFormSchemaType
{
    PerUnit = 1,
    PerProduct = 2,
    PerSale = 3
}
