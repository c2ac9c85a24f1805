/*
 * Row of a SQLite table, keyed by Id, holding a name and an age.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class AgeGroup
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public short Age { get; set; }
    }
}
