/*
 * Internal confirmation outcomes numbered 0 to 5, with Succeed as the default zero.
 */
namespace Lantetec.Domain.Ticketing;

internal enum ConfirmationResultStatus
{
    Succeed,

    AlreadyConfirmed,

    Expired,

    Cancelled,

    Error,

    NotExists
}
