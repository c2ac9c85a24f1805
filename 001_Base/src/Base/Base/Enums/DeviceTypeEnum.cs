namespace Alvono.Base.Base.Enums
{
    /// <summary>The kind of a device of the company: a till and the devices it sends to.</summary>
    public enum DeviceTypeEnum
    {
        Pos,
        Mobile,
        TillMobile,
        SelfCheckout,
        KitchenPrinter,
        InvoicePrinter,
        Lantetec,
        TicketPrinter
    }
}
