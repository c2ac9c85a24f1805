/*
 * Callback signatures and state enums for Eft devices: log messages, device messages with two data
 * strings, print requests, Dcc amounts and rate, and chip insert and pinpad state changes.
 */
#region


#endregion

namespace Lantetec.Domain.Utils;

public delegate void DeviceLogEventHander(string LogEventMsg);

public delegate void EftDeviceMessageHandler(object sender, EftDeviceBase.EftMessagesEnum msg, string Data1, string Data2);

public delegate void EftDevicePrintHandler(object sender, string Data, bool PrintDouble);

public delegate void EftDeviceDccHandlerDelegate(string dccCurrencyISO, decimal dccExRate, decimal dccEuroAmount, decimal dccValutaAmount);

/// <summary>
/// NotSupported is -1, so zero stays Empty, the default value.
/// </summary>
public enum ChipInsertStates
{
    NotSupported = -1,
    Empty = 0,
    Loaded = 1,
    Ejected = 2
}

public delegate void EftDeviceChipInsertChangedDelegate(ChipInsertStates chipState);

/// <summary>
/// Here too -1 marks NotSupported, which leaves SignedOff as the zero default.
/// </summary>
public enum PinpadStates
{
    NotSupported = -1,
    SignedOff = 0,
    SignedOn = 1,
    Error = 2,
    Offline = 3,
    InProgress = 4
}
public delegate void EftDevicePinpadStateChangedDelegate(PinpadStates pinpadState, string message, bool allowCancel);
