using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Extensions
{
    public static class DeviceEftProviderExtensions
    {
        /// <summary>The device's EFT providers by name, as the about screen shows them.</summary>
        public static string AsString(this IEnumerable<DeviceEftProvider> providers) =>
            providers == null ? string.Empty : string.Join(", ", providers.Select(p => p.Name));
    }
}
