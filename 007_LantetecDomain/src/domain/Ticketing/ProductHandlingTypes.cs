/*
 * Product handling types numbered 0 to 2, with Default as zero.
 */
namespace Lantetec.Domain.Ticketing;

public enum ProductHandlingTypes
{
    Default = 0,
    DBF = 1,
    GVB = 2,
}
