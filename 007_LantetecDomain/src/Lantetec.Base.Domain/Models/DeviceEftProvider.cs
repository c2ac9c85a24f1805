/*
 * Plain data holder describing a configured EFT provider: its id, type, name and configuration
 * text.
 */
using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.Models
{
    public class DeviceEftProvider
    {
        public int Id { get; set; }
        public EftProviderType ProviderType { get; set; }
        public string Name { get; set; }
        public string Configuration { get; set; }
    }
}
