/*
 * Numbering starts at 1, so an unset value of 0 matches no named status.
 */
namespace Lantetec.Domain.Enums {
    public enum TableStatusEnum {
        Unused = 1,
        Used = 2,
        Active = 3
    }
}
