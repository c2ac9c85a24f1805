/*
 * Abstract key-lock device base that keeps the last known key position, starting at Unknown.
 * Subclasses report position changes to KeylockChangedEvent subscribers through
 * TriggerKeylockChangedEvent.
 */
namespace Lantetec.Domain.Utils
{
    public abstract class KeylockBase: PosDevice
    {
        public enum KeylockStatus
        {
            Unknown = 0,
            Lock = 1,
            Normal = 2,
            Supervisor = 3,
            NCRExceptional = 4,
        }

        protected KeylockStatus keyLockState;

        public event KeylockChangedEventHandler KeylockChangedEvent;

        public KeylockBase() : base()
        {
            keyLockState = KeylockStatus.Unknown;
            KeylockChangedEvent = null;
        }

        protected void TriggerKeylockChangedEvent(KeylockStatus State)
        {
            // Nothing is raised without subscribers; an exception thrown by a handler propagates
            // to the subclass that triggered it.
            if (KeylockChangedEvent != null)
            {
                KeylockChangedEvent(this, State);
            }
        }

        public virtual KeylockStatus KeylockState
        {
            get { return keyLockState; }
        }

    }
}
