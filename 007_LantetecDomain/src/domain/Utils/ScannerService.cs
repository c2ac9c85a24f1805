/*
 * Callback signature passing the sender and the scanned data as a string.
 */
#region


#endregion

namespace Lantetec.Domain.Utils
{
    public delegate void ScannedEventHandler(object sender, string Data);
}
