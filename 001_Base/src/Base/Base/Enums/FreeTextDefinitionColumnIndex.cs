/*
 * Names the ten free-text definition columns, One through Ten, valued 1 to 10.
 */
namespace Alvono.Base.Base.Enums;

public enum FreeTextDefinitionColumnIndex
{
    One = 1,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight,
    Nine,
    Ten
}
