/*
 * Input mode and routing view enums; Number shares ItemNumber's value, so the two compare equal.
 */
namespace Alvono.Forms.Enums
{
    public enum InputModesEnum
    {
        ItemNumber,
        Qty,
        Number = ItemNumber
    }

    public enum RoutingViewTypeEnum
    {
        Main,
        Detail,
        PushAsync,
        None,
        PushModalAsync,
    }
}
