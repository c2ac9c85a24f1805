/*
 * Printer font size steps run from Normal at 0 to x8Size at 7, together with combinable print
 * style bits.
 */
using System;

namespace Lantetec.Domain.Services;

public enum FontSizes
{
    Normal = 0,
    x2Size = 1,
    x3Size = 2,
    x4Size = 3,
    x5Size = 4,
    x6Size = 5,
    x7Size = 6,
    x8Size = 7,
}

/// <summary>
/// Each value is a single bit, so styles combine with bitwise OR; for example, Bold plus Underline
/// gives 0x88.
/// </summary>
[Flags]
public enum PrintStyle
{
    None = 0x00000000,
    FontB = 0x00000001,
    Bold = 0x00000008,
    DoubleHeight = 0x00000010,
    DoubleWidth = 0x00000020,
    Underline = 0x00000080,
}
