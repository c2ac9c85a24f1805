// Stand-in for a weighing scale on a serial/USB port (the device IUsbService hands out, that 007's BrutoScaleService reads):
// what is on the plate is set by Load; the request "S\r\n" is answered with one weight line, "S S" and the weight in kilograms
// with three decimals, signed, right-aligned ("S S    +1.250 kg"); the answer waits to be read. Other requests get no answer.
using System.Globalization;
using Alvono.Forms.Interfaces;

namespace Scale;

public sealed class ScaleDevice : IUsbDevice
{
    readonly Queue<string> _answers = new();
    decimal _weight;

    public string Name { get; set; } = "COM-SCALE";

    public bool IsOpen { get; private set; }

    /// <summary>Puts a weight (kg) on the plate; a negative one is a plate below its zero.</summary>
    public void Load(decimal kilograms) => _weight = kilograms;

    public void Open(int baudRate, int bits) => IsOpen = true;

    public void PermissionGranted() { }

    public void Write(string data)
    {
        if (data == "S\r\n")
        {
            _answers.Enqueue("S S" + _weight.ToString("+0.000;-0.000", CultureInfo.InvariantCulture).PadLeft(10) + " kg");
        }
    }

    public string Read() => _answers.Count > 0 ? _answers.Dequeue() : string.Empty;

    public void Dispose() => IsOpen = false;
}
