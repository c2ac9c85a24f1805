/*
 * Returns memory figures as MemoryInfo, for the heap and for native memory.
 */
using Alvono.Forms.Models;

namespace Alvono.Forms.Interfaces
{
    public interface IDeviceDiagnostics
    {
        MemoryInfo GetHeapInfo();
        MemoryInfo GetNativeInfo();
    }
}
