/*
 * Plain property bags for a geographic position, a used-memory figure and a health check id, with
 * no behaviour.
 */
namespace Alvono.Forms.Models
{
    public class GeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MemoryInfo
    {
        public long Used { get; set; }
    }

    public class HealthCheck
    {
        public int Id { get; set; }
    }
}
