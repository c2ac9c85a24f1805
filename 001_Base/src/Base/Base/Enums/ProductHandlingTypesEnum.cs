/*
 * Product handling kinds, with Default at 0, the value an unset field has.
 */
namespace Alvono.Base.Base.Enums
{
    public enum ProductHandlingTypesEnum
    {
        Default = 0, DBF = 1, GVB = 2, ExtraRegulations = 3, ImageBarcode = 4
    }
}
