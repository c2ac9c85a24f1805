/*
 * Receipt element formatting is Normal at 1 or Bold at 2; 0 has no member.
 */
namespace Alvono.Base.Base.Enums
{
    public enum ReceiptConfigurationElementFormatTypeEnum
    {
        Normal = 1,
        Bold = 2
    }
}
