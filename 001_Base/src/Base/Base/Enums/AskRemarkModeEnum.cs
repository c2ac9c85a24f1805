/*
 * Whether a remark is asked; only No (0) is defined.
 */
namespace Alvono.Base.Base.Enums;

public enum AskRemarkModeEnum
{
    No = 0
}
