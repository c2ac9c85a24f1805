/*
 * Kinds of entity a free-text value belongs to, numbered 0 to 5.
 */
namespace Alvono.Base.Base.Enums;

public enum FreeTextEntityType
{
   Item = 0, 
   ItemGroup = 1,
   ItemSubGroup = 2, 
   PaymentType = 3,
   Location = 4,
   Device = 5,
}
