/*
 * Field types a form can use, numbered from 1 to 14 with no gaps.
 */
namespace Alvono.Base.Base.Enums;

public enum FormFieldType
{
   Text = 1, 
   Number = 2,
   Price = 3,
   Date = 4,
   Time = 5,
   Selection = 6,
   Image = 7,
   Numeric = 8,
   Currency = 9,
   Checkbox = 10,
   TextBox = 11,
   Multiselect = 12,
   Divider = 13,
   StickyNote = 14
}
