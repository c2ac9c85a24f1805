/*
 * Base class for bill-validator drivers. It turns accept and reject notices from subclasses into
 * public events. It raises them only while the validator is enabled. Counters, report and dirty
 * state are neutral defaults for subclasses to override.
 */
using System.Collections.Generic;
 
namespace Lantetec.Domain.Utils
{

    public abstract class PosBillValidatorBase : PosDevice
    {
        protected bool _enabled;
        public enum BillRejectedReasons
        {
            InvalidBill = 1,
            DeviceError = 2
        }
        
        public event BillValidatorBillRejectedHandler BillRejectedEvent;
        public event BillValidatorBillValidatedHandler BillValidatedEvent;
        
        public PosBillValidatorBase()
        {
            BillRejectedEvent = null;
            BillValidatedEvent = null;
        }

        /// <summary>
        /// Does nothing while disabled. A bill seen while Enabled is false raises no event.
        /// </summary>
        protected void TriggerBillValidated(string Iso, double BillValue)
        {
            if (!_enabled) return;
            if (BillValidatedEvent != null)
            {
                BillValidatedEvent(this, Iso, BillValue);
            }
        }

        /// <summary>
        /// The same enabled gate applies here. A rejection while disabled is dropped without
        /// notice.
        /// </summary>
        protected void TriggerBillRejected(BillRejectedReasons RejectedReason)
        {
            if (!_enabled) return;
            if (BillRejectedEvent != null)
            {
                BillRejectedEvent(this,RejectedReason);
            }
        }

        /// <summary>
        /// The base counts nothing and reports zero. Subclasses that track bills must override both
        /// counters and ResetCounters.
        /// </summary>
        public virtual int BillsValidated
        {
            get
            {
                return 0;
            }
        }

        public virtual int BillsRejected
        {
            get
            {
                return 0;
            }
        }

        public virtual void ResetCounters()
        {

        }

        public virtual List<string> GetReport()
        {
            return new List<string>();
        }

        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                _enabled = value;
            }
        }

        public virtual void ResetDirty()
        {
        }

        public virtual bool DeviceDirty
        {
            get { return false; }
        }
    }
}
