/*
 * Kinds of stored system files, numbered from 1, so the default value 0 matches no member.
 */
namespace Alvono.Base.Common.Enums
{
    public enum SystemStoredFileEnum
    {
        ItemImage = 1,
        Invoice = 2,
        ImportFromFile = 3,
        SecondScreenImage = 4,
        BocaTemplate = 5,
        DataExport = 6
    }
}
