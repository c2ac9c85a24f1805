/*
 * Font styles and text alignment for printer output. TextAlign starts at Left = 0, but FontType
 * starts at Normal = 1.
 */
using Newtonsoft.Json;

namespace Alvono.Base.PrintObjects
{
    public enum FontType
    {
        Normal = 1,
        Bold = 2,
        Inverse = 3,
        FontB = 4
    }

    public enum TextAlign
    {
        Left  = 0,
        Center = 1,
        Right = 2
    }

}
