namespace Lantetec.Domain.Enums {
    public enum AppEvent {
        SendKeyDown,
        BarcodeScanned,
        ResetHome,
        Reload,
        Notification,
        /// <summary>
        /// Barcode and FlightInfoRead share BarcodeScanned's value, so a switch cannot list them as
        /// separate cases.
        /// </summary>
        Barcode = BarcodeScanned, // the scan that the self-checkout's sale page takes
        FlightInfoRead = BarcodeScanned // the boarding pass scanned on the self-checkout's idle page
    }
}
