/*
 * Plain holder pairing a total count with a fractional progress value.
 */
namespace Lantetec.Domain.Models
{
    public class SyncProgress
    {
        public int Total { get; set; }

        public double Progress { get; set; }
    }
}
