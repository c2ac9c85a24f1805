/*
 * Holds one compile-time constant, which is copied into callers when they compile.
 */
namespace Lantetec.SelfCheckout
{
    public class Constants
    {
        public const string SettingsBarcode = "26837847";
    }
}
