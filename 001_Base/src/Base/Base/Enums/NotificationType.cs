/*
 * Notification levels run from Info at 0 through Warning to Error at 2.
 */
namespace Alvono.Base.Base.Enums;

public enum NotificationType
{
   Info = 0, Warning = 1, Error = 2
}
