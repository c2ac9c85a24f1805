/*
 * Trigger kinds, numbered 1 to 3: barcode scan, barcode pattern or manual action.
 */
namespace Alvono.Base.Base.Enums
{
    public enum TriggerType
    {
        BarcodeScan = 1,
        BarcodePattern = 2,
        ManualAction = 3
    }
}
