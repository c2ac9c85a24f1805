using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A device setting imported from the back office (PosSettingsEnum name → value).
    /// </summary>
    public class ImportedSettingItem
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
