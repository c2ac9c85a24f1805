/*
 * Barcode kind printed on a receipt, with None at 0 as the default.
 */
namespace Alvono.Base.Base.Enums;

public enum ReceiptBarcodeEnum
{
    None = 0,
    QRCode = 1,
    Code128 = 2,
}
