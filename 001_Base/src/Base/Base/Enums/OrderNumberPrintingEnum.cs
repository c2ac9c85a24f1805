/*
 * Order number printing modes run from No at 0 through Simple to Full at 2.
 */
namespace Alvono.Base.Base.Enums;

public enum OrderNumberPrintingEnum
{
    No = 0,
    Simple = 1,
    Full = 2
}
