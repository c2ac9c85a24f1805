/*
 * Kinds of input field on a form, numbered 1 to 7; the default 0 matches no member.
 */
using Alvono.Base.Common.Enums;

namespace Alvono.Mobile.POS.Data
{
    public enum FormFieldType
    {
        Text = 1,
        Number = 2,
        Price = 3,
        Date = 4,
        Time = 5,
        Selection = 6,
        Image = 7
    }
}
