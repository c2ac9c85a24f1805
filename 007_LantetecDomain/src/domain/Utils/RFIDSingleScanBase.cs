/*
 * Callbacks for RFID single-scan status changes and for a scanned id string.
 */
using Lantetec.Domain.PosDevices;

namespace Lantetec.Domain.Utils
{
    public delegate void RFIDSingleScanStatusDelegate(RFIDSingleScanBase.RFIDSCannerStatus status);
    public delegate void RFIDSingleScanIDScannedDelegate(string id);
}
