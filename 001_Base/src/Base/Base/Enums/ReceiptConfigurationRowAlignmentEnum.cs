/*
 * Row alignment for receipt configuration: Left, Center or Right, valued 1 to 3.
 */
namespace Alvono.Base.Base.Enums
{
    public enum ReceiptConfigurationRowAlignmentEnum
    {
        Left = 1,
        Center = 2,
        Right = 3
    }
}
