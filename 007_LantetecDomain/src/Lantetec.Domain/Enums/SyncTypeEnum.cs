/*
 * VeltaZa is 0 here but 1 in EnvironmentEnum, so converting by numeric value shifts the meaning.
 */
namespace Lantetec.Domain.Enums {
    public enum SyncTypeEnum {
        VeltaZa,
        FenritixOffice,
        Time
    }
}
