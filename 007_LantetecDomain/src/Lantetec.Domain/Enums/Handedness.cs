/*
 * Two values; Right is 0, so an unset handedness reads as Right.
 */
namespace Lantetec.Domain.Enums {
    public enum Handedness {
        Right,
        Left
    }
}
