using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    /// <summary>The settings of one device as the back office exports them (key, value).</summary>
    public class DeviceSettingOverviewRexDto
    {
        public List<DeviceSettingOverviewItem> DeviceSettingOverviewItems { get; set; }
    }

    public class DeviceSettingOverviewItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
