/*
 * Receives the text of a barcode scan that arrives by broadcast.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IBroadcastBarcodeScanner
    {
        void BroadcastBarcodeScanReceived(string text);
    }
}
