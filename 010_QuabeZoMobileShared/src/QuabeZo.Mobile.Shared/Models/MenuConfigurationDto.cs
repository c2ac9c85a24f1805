/*
 * Models menu configurations and the device groups linked to them. MenuConfigurationDto is the
 * transfer shape and carries the type both as an enum and as a string. MenuConfiguration and
 * DeviceGroup reference each other through nullable ids and virtual navigation properties, so each
 * group points to at most one menu while a menu lists many groups.
 */
using Alvono.Base.Base;
using Alvono.Base.Base.Enums;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class MenuConfigurationDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Json { get; set; }

        public MenuConfigurationTypeEnum MenuConfigurationType { get; set; }

        public string MenuConfigurationTypeString { get; set; }

        public List<DeviceGroup> DeviceGroups { get; set; }
    }

    public class DeviceGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int CompanyId { get; set; }

        /// <summary>
        /// Null means the group has no menu configuration; the receipt and device setting ids below
        /// follow the same pattern.
        /// </summary>
        public int? MenuConfigurationId { get; set; }

        public virtual MenuConfiguration MenuConfiguration { get; set; }

        public int? ReceiptConfigurationId { get; set; }

        public virtual ReceiptConfiguration ReceiptConfiguration { get; set; }

        public int? DeviceSettingGroupId { get; set; }

        public virtual DeviceSettingGroup DeviceSettingGroup { get; set; }
    }

    public class MenuConfiguration
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Json { get; set; }

        public MenuConfigurationTypeEnum MenuConfigurationType { get; set; }

        public int CompanyId { get; set; }

        public virtual List<DeviceGroup> DeviceGroups { get; set; }
    }
}
