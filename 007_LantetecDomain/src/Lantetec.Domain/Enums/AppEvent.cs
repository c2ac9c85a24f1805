namespace Lantetec.Domain.Enums {
    public enum AppEvent {
        SendKeyDown,
        BarcodeScanned,
        ResetHome,
        Reload,
        Notification
    }
}
