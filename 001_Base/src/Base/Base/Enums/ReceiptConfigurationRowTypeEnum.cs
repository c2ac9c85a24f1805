/*
 * A receipt configuration row is either a Header at 1 or a Footer at 2.
 */
namespace Alvono.Base.Base.Enums
{
    public enum ReceiptConfigurationRowTypeEnum
    {
        Header = 1,
        Footer = 2
    }
}
