namespace QuabeZo.Shared.Models.Orders
{
    /// <summary>An order as a till posts it to a kitchen screen; its members come with the kitchen-screen job.</summary>
    public class KitchenOrderDto
    {
    }
}
