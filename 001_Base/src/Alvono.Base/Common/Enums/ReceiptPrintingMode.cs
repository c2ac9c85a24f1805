/*
 * Receipt printing modes, numbered 0 to 4, plus two aliases.
 */
namespace Alvono.Base.Common.Enums
{
    public enum ReceiptPrintingMode
    {
        Always = 0,
        Ask = 1,
        Button = 2,
        Browser = 3,
        PaymentProvider = 4,
        /// <summary>
        /// Never equals Button (2) and Options equals Ask (1), so they compare equal.
        /// </summary>
        Never = Button,
        Options = Ask
    }
}
