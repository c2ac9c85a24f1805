/*
 * Scanner callbacks for a barcode with its type and for a bad scan with its data.
 */
#region

using System;

#endregion

namespace Lantetec.Domain.Utils;

public delegate void BarcodeScannedEventHandler(object sender, string Data, ScannerBase.BarcodeTypes Type);

public delegate void BadScanEventHandler(object sender, string Data);
