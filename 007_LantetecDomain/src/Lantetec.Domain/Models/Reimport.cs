using Alvono.Base.Enum;
using SQLite;

namespace Lantetec.Domain.Models
{
    /// <summary>
    /// A request, left by a migration, to import the records of one type again from the back office.
    /// </summary>
    public class Reimport
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public FenritixExportRecordType Type { get; set; }
    }
}
