/*
 * Barcode symbology codes for templates, with Default as 0 and QR as 6.
 */
using Alvono.Base.Base;
using Newtonsoft.Json;

namespace QuabeZo.Shared.Models
{
    public enum BocaTemplateSymbologyCodes
    {
        Default = 0,
        EAN8 = 1, 
        EAN13 = 2,
        CODE128 = 3,
        IT25 = 4,
        CODE39 = 5,
        QR = 6,
    }
}
