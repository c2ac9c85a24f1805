/*
 * Reports the app's current memory usage in megabytes. Both methods return the same AppMemoryUsage
 * figure.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Models;

namespace Alvono.Forms.UWP
{
    public class UwpDiagnosticsService: IDeviceDiagnostics
    {
        public MemoryInfo GetHeapInfo()
        {
            var totalMemory = Windows.System.MemoryManager.AppMemoryUsage;

            //We convert bytes to mb
            return new MemoryInfo
            {
                Used = (long) (totalMemory / 1024F/1024F)
            };
        }

        public MemoryInfo GetNativeInfo()
        {
            var totalMemory = Windows.System.MemoryManager.AppMemoryUsage;

            //We convert bytes to mb
            return new MemoryInfo
            {
                Used = (long)(totalMemory / 1024F / 1024F)
            };
        }
    }
}
