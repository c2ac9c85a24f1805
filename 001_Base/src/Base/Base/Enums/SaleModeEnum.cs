/*
 * Sale input modes: Menu at 0 as default, NumericInput at 1 and Tags at 2.
 */
namespace Alvono.Base.Base.Enums;

public enum SaleModeEnum
{
    Menu = 0,
    NumericInput = 1,
    Tags = 2
}
