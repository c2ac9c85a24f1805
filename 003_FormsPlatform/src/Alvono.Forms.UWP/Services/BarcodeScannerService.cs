/*
 * Watches for locally connected point-of-service barcode scanners and turns their decoded scans
 * into trimmed string events. Subscribe starts a device watcher, and when a device whose name
 * contains "HID POS" appears, the Added handler claims it, enables it and attaches the data and
 * closed handlers. Each report is decoded from UTF-8 into a label, logged, and raised through
 * Scanned when present. A later matching device overwrites the single scanner field. Errors at
 * each stage are logged, not rethrown.
 */
using System;
using System.Linq;
using Windows.Devices.Enumeration;
using Windows.Devices.PointOfService;
using Windows.Security.Cryptography;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.UWP
{
    public class BarcodeScannerService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Holds the most recently claimed scanner.
        /// </summary>
        private ClaimedBarcodeScanner _scanner;

        public BarcodeScannerService(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// Handlers attached after a scan arrives do not receive that earlier scan.
        /// </summary>
        public event EventHandler<string> Scanned;

        /// <summary>
        /// Returns as soon as discovery starts; claiming happens later, asynchronously, inside the
        /// watcher's Added handler.
        /// </summary>
        public void Subscribe()
        {
            FindScanner();
        }

        private void FindScanner()
        {
            try
            {
                // The selector limits the watcher to barcode scanners with a local connection.
                DeviceWatcher deviceWatcher = DeviceInformation.CreateWatcher(Windows.Devices.PointOfService.BarcodeScanner.GetDeviceSelector(PosConnectionTypes.Local));
                deviceWatcher.Added += async (sender, device) =>
                {
                    _logService.Information<BarcodeScannerService>($"BarcodeScannerService Device watcher (Added) - DeviceId: {device.Id}, DeviceName: {device.Name}.", nameof(FindScanner));

                    try
                    {
                        // Devices whose name lacks "HID POS" are only logged, never claimed.
                        if (device.Name.Contains("HID POS"))
                        {
                            // If either async call throws, the catch below logs it and _scanner
                            // keeps its previous value.
                            _scanner = await (await (BarcodeScanner.FromIdAsync(device.Id))).ClaimScannerAsync();
                            // Staying enabled after each report lets the scanner deliver repeated
                            // scans without another EnableAsync call. With decoding off,
                            // ScanDataLabel stays null and no event would be raised.
                            _scanner.IsDisabledOnDataReceived = false;
                            _scanner.IsDecodeDataEnabled = true;
                            await _scanner.EnableAsync();

                            _scanner.DataReceived += HandleOnDataReceived;
                            _scanner.Closed += HandleOnScannedCLosed;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception<BarcodeScannerService>(ex, false, nameof(FindScanner));
                    }
                };

                deviceWatcher.Removed += (sender, args) =>
                {
                    _logService.Information<BarcodeScannerService>(
                        "BarcodeScannerService Device watcher (Removed) - DeviceId: " + args.Id +
                        ", DeviceProperties: " + string.Join(",", args.Properties.Select(x => $"Key: {x.Key} - Value: {x.Value}")),
                        nameof(FindScanner));
                };

                deviceWatcher.Start();
            }
            catch(Exception ex)
            {
                _logService.Exception<BarcodeScannerService>(ex, false, nameof(FindScanner));
            }
        }

        private void HandleOnScannedCLosed(ClaimedBarcodeScanner sender, ClaimedBarcodeScannerClosedEventArgs args)
        {
            _logService.Information<BarcodeScannerService>("BarcodeScannerService Claimed scanned closed.", nameof(HandleOnScannedCLosed));
        }

        private void HandleOnDataReceived(ClaimedBarcodeScanner sender, BarcodeScannerDataReceivedEventArgs args)
        {
            try
            {
                // Reports without raw scan data are dropped without logging.
                if (args.Report.ScanData != null)
                {
                    string label = GetDataLabel(args);

                    // Trimming both ends turns " 123\r" into "123". A missing label is logged as
                    // the text "null".
                    _logService.Information<BarcodeScannerService>("BarcodeScannerService Scanned label: " + (label == null ? "null" : label.TrimStart().TrimEnd()), nameof(HandleOnDataReceived));

                    if (label != null)
                    {
                        Scanned?.Invoke(this, label.TrimStart().TrimEnd());
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Exception<BarcodeScanner>(ex, false, nameof(HandleOnDataReceived));
            }
        }

        private string GetDataLabel(BarcodeScannerDataReceivedEventArgs args)
        {
            if (args.Report.ScanDataLabel == null)
            {
                return null;
            }

            // Decodes the raw label bytes as UTF-8 text.
            return CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, args.Report.ScanDataLabel);
        }
    }
}
