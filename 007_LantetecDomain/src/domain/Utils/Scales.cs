/*
 * Scale callback passing the sender, the weight as a long, and a stability flag.
 */
#region


#endregion

namespace Lantetec.Domain.Utils
{
    public delegate void ScaleWeightChangedEventHandler(object sender, long Weight, bool Stable);
}
