/*
 * Abstract reader base that holds the last scanned data, four track strings filled by subclasses
 * and an enabled flag. Subclasses forward each scan to ScannedEvent subscribers through
 * TriggerScannedEvent.
 */
namespace Lantetec.Domain.Utils
{
    public abstract class PosMsrBase: PosDevice
    {
        protected string lastDataScanned;
        protected string track1Data;
        protected string track2Data;
        protected string track3Data;
        protected string track4Data;
        protected bool deviceEnabled;

        public virtual event ScannedEventHandler ScannedEvent;

        public PosMsrBase() : base()
        { 
           // This goes through the shared PosDevice logger, which starts the background log writer
           // on first use when file logging is enabled.
           DeviceLogger("PosMsrBase constructor");
            ScannedEvent = null;
        }

        public bool DeviceEnabled
        {
            get { return deviceEnabled; }
            set { deviceEnabled = value; }
        }

        public string LastDataScanned
        {
            get { return lastDataScanned; }
        }

        protected void TriggerScannedEvent(string Data)
        {
            if (ScannedEvent != null)
            {
                // Subscriber exceptions are swallowed, so the device code that reported the scan
                // never sees them; subscribers after a throwing one are not called.
                try
                {
                    ScannedEvent(this, Data);
                }
                catch
                {

                }
            }
        }

        public string Track1Data
        {
            get { return track1Data; }
        }
        public string Track2Data
        {
            get { return track2Data; }
        }
        public string Track3Data
        {
            get { return track3Data; }
        }
        public string Track4Data
        {
            get { return track4Data; }
        }

    }
}
