namespace Alvono.SaleModel
{
    /// <summary>The values of <see cref="Sale.Status"/>.</summary>
    public static class SaleStatus
    {
        public const string New = "New";
    }
}
