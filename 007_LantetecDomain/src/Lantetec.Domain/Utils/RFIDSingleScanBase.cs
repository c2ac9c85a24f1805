/*
 * Abstract single-card RFID reader base. Subclasses keep isIDAvailable and scannedId current and
 * report new ids and reader states (card removed, several cards, invalid card) through two events.
 * Exceptions from the event handlers are swallowed.
 */
namespace Lantetec.Domain.Utils
{
    public abstract class RFIDSingleScanBase : PosDevice
    {
        public enum RFIDSCannerStatus
        {
            None,
            CardRemoved,
            MultipleCards,
            InvalidCard
        }

        public event RFIDSingleScanIDScannedDelegate RFIDSingleScanIDScannedEvent;
        public event RFIDSingleScanStatusDelegate RFIDSingleScanStatusEvent;
        public bool IsIDAvailable { get { return isIDAvailable; } }
        public string ScannedId { get { return scannedId; } }
        protected bool isIDAvailable;

        /// <summary>
        /// This starts as an empty string rather than null, so ScannedId returns empty until
        /// something assigns it.
        /// </summary>
        public string scannedId = string.Empty;

        public RFIDSingleScanBase() : base() { }

        protected void TriggerRFIDSingleScanIDScannedEvent(string id)
        {
            try
            {
                if (RFIDSingleScanIDScannedEvent != null)
                {
                    RFIDSingleScanIDScannedEvent(id);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Both do nothing here; subclasses override them to start and stop reading.
        /// </summary>
        public virtual void EnableScanner() {    }
        public virtual void DisableScanner()    {    }

        protected void TriggerRFIDStatusEvent(RFIDSingleScanBase.RFIDSCannerStatus status)
        {
            try
            {
                if (RFIDSingleScanStatusEvent != null)
                {
                    RFIDSingleScanStatusEvent(status);
                }
            }
            catch
            { }
        }

    }
}
