namespace Alvono.Forms.Enums
{
    public enum InputModesEnum
    {
        ItemNumber,
        Qty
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
