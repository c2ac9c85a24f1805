/*
 * Success is 0, so an unset status reads as Success rather than Error.
 */
namespace Lantetec.Domain.Enums {
    public enum SynchronizeStatusEnum {
        Success,
        Error
    }
}
