/*
 * Kinds of object a POS ticket can hold. Every member has an explicit number, so moving a line
 * leaves its value unchanged, but a new member needs a number not yet taken. At the low end the
 * numbers skip 2, 5, 7 and 8, and later members sit in blocks starting at 1100, 2000, 3000 and
 * 4001.
 */
namespace Alvono.Base.PosTicket.Enums
{
    public enum TicketObjectTypes
    {
        /// <summary>
        /// Legacy ticket object. Replaced by SignOn/SignOff/Sale.
        /// </summary>
        Unused = 0,

        SaleItem = 1,

        /// <summary>
        /// SignOn 3, SignOff 4, ItemInfo 6, CashOut 40 and ScratchLotteryInventory 45 have the same
        /// numbers as in TicketTypeEnum. Most other names do not match, so a numeric cast between
        /// the two enums keeps the name only for members like these.
        /// </summary>
        SignOn = 3,
        SignOff = 4,
        ItemInfo = 6,
        CashPayment = 9,
        EftPayment = 10,
        TotalSalesLine = 11,
        BankCreditcardOfflinePayment = 12,
        RefundInfo = 13,
        BalanceReport = 14,
        TimeClock = 15,
        PromotionDiscount = 16,
        DrawerOpen = 17,
        EftAdmin = 18,
        PrintCopyTicket = 19,
        FiscalSalesInfo = 20,
        PaymentOnAccount = 23,
        LoyaltyCard = 24,
        ItemsTransfers = 25,
        ExchangeRateChanged = 26,
        Advisor = 27,
        Interview = 28,
        RelationsDiscount = 29,
        ItemTransfersBroken = 30,
        PaymenteGift = 31,
        CashOut = 40,
        InternalShopSale = 41,
        Turnover = 42,
        ScratchLotteryInventory = 45,
        EmployeeSale = 46,
        FiscalSeal = 95,
        TaxInfo = 96,
        Item = 97,
        FlightInfo = 98,
        FreeInfo = 99,
        ApplicationCrash = 100,
        UnknownBarcode = 101,
        CrewSales = 102,
        PickupOnReturn = 103,
        GateDelivery = 104,
        AirportSealbag = 105,
        TaxFreeRefund = 106,
        TotalSavings = 107,
        TicketDiscount = 108,
        PosLock = 109,
        EVoucher = 110,
        PayInOut = 111,
        PrintArea = 112,
        WebOrder = 113,
        ObjectCollection = 114,
        ObjectCollectionManager = 115,
        StartOperatorCommission = 116,
        EndOperatorCommission = 117,
        StudentRegistration = 118,
        StockDocument = 119,
        ItemDiscount = 120,
        AccessTicketsPrinted = 121,
        CouponInfo = 122,
        Quota = 123,
        TicketingOrder = 124,
        TicketingPackage = 125,

        /// <summary>
        /// Info about a EndOfDayReport made. To be used like EndOfDayReportService OR EndOfDayModel.EndOfDayReportId trough PosTicketHelper.Create()
        /// </summary>
        EndOfDayReport = 126,

        /// <summary>
        /// Info about a TaxFreeSale made.
        /// </summary>
        TaxFreeSaleInfo = 127,

        /// <summary>
        /// Info about a KitchenOrder made.
        /// </summary>
        KitchenOrder = 128,

        /// <summary>
        /// Info about an Email send.
        /// </summary>
        SendAsMailInfo = 129,


        /// <summary>
        /// The members from here on are grouped in numbered blocks instead of following one running
        /// sequence.
        /// </summary>
        DenmarkTaxFree = 1100,
        NorwayTaxRefund = 1200,
        BrunssumSoldierInfo = 1300,

        AviaPartnerSale = 1301,

        GameResults = 2000,

        SKFiscalization = 3000,
        Fiscalization = 3001,

        InvoicePayment = 3010,
        OfflineTransaction = 3020,
        CustomerInfo = 3030,
        PrintObjects = 3040,
        BalanceDeposit = 3100,
        FoodTicketPayment = 3101,
        CustomPayment = 3102,
        UnknownItem = 3102,
        TableInfo = 3200,
        MergeInfo = 3210,
        PosTicketReceiptImage = 3220,
        DeviceInfo = 3230,
        BalanceEftDeposit = 3240,
        NonFiscalBalanceDeposit = 3241,
        VmrInfo = 3242,

        /// <summary>
        /// FormData (4001) is declared before 3300 and 3400. Declaration order has no effect, and
        /// Enum.GetValues still returns the members sorted by value.
        /// </summary>
        FormData = 4001,
        PromotionTrigger = 3300,
        /// <summary>
        /// Sale is 3400 here but 5 in TicketTypeEnum, so the two Sale names do not share a number.
        /// </summary>
        Sale = 3400
    }
}
