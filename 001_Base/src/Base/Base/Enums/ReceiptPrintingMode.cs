/*
 * Receipt printing modes, with Always at 0 as the default value.
 */
namespace Alvono.Base.Base.Enums
{
    public enum ReceiptPrintingMode
    {
        Always = 0, Ask = 1, Button = 2
    }
}
