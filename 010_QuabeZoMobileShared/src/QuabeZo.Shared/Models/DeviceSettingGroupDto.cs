/*
 * A named group of key-value device settings for a company, flagged when global; each
 * DeviceSettingValue is one string key and one string value.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class DeviceSettingGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsGlobal { get; set; }
        public int CompanyId { get; set; }
        public virtual List<DeviceSettingValue> DeviceSettingValues { get; set; }
    }

    public class DeviceSettingValue
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
