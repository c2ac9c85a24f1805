/*
 * Kitchen policy choices, with No at 0, the value an unset field holds.
 */
namespace Alvono.Base.Base.Enums;

public enum KitchenPolicyEnum
{
    No = 0,
    All = 1,
    Balance = 2
}
