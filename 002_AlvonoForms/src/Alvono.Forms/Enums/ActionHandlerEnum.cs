namespace Alvono.Base.Base.Enums
{
    public enum ActionHandlerEnum
    {
        StorePosTicket,
        OfflineCompletPosTicket,
        ArticleVoid,
        Fiscalization,
        FiscalInitialization,
        EkasaAuthorizationData,
        ExportSaleToEKasaAgainActionHandler,
        LinkMultipleRefund,
        LockUnlockTables,
        OnAfterPaymentCompleted
    }

    /// <summary>
    /// Order in which the handlers of one action run: the lowest value first.
    /// </summary>
    public enum ActionHandlerPriority
    {
        Normal,
        Medium,
        High,
        VeryHigh,
        Highest,
        MustSucceed,
        NoRetrySucceed
    }
}
