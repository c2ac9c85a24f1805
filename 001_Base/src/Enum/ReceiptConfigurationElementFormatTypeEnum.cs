/*
 * Text weight of a receipt element: Normal (1) or Bold (2).
 */
namespace Alvono.Base.Enum
{
    public enum ReceiptConfigurationElementFormatTypeEnum
    {
        Normal = 1,
        Bold = 2
    }
}
