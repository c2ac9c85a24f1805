/*
 * Callback signature for keylock changes, passing the sender and a KeylockBase.KeylockStatus.
 */
#region


#endregion

namespace Lantetec.Domain.Utils
{
    public delegate void KeylockChangedEventHandler(object sender, KeylockBase.KeylockStatus KeylockState);
}
