/*
 * Plain holder of a company id and environment name, with no SQLite mapping attributes.
 */
namespace Lantetec.Domain.Data
{
    public class Parameters
    {
        public int CompanyId { get; set; }
        public string Environment { get; set; }
    }

}
