/*
 * A single constant whose number is set explicitly rather than by position.
 */
namespace Lantetec.Domain.Enums.Obsolete {
    public enum MaterialDesignIconsEnum {
        Home = 59530,
    }
}
