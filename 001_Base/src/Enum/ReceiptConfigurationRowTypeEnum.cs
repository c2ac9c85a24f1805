/*
 * Receipt row sections Header, Footer and Body, numbered 1 to 3.
 */
namespace Alvono.Base.Enum
{
    public enum ReceiptConfigurationRowTypeEnum
    {
        Header = 1,
        Footer = 2,
        Body = 3
    }
}
