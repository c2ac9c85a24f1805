/*
 * Unknown is 0, so an unset environment reads as Unknown and VeltaZa is 1.
 */
namespace Lantetec.Domain.Enums {
    public enum EnvironmentEnum {
        Unknown,
        VeltaZa,
        FenritixOffice
    }
}
