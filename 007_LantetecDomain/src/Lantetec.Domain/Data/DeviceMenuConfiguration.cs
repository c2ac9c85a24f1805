using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A navigation menu of a device; Json holds the menu definition.
    /// </summary>
    public class DeviceMenuConfiguration
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int DeviceId { get; set; }

        public string Name { get; set; }

        public string Json { get; set; }
    }
}
