using System.Linq;

namespace Alvono.Base.PosTicket.Enums
{
    public enum TicketTypeEnum
    {
        /// <summary>
        /// This TicketType is not yet filled in, so should not be used to work with tickets
        /// </summary>
        None = 0,

        /// <summary>
        /// Ticket generated if the app has successfully started
        /// </summary>
        ApplicationStart = 1,

        /// <summary>
        /// Ticket generated on application shutdown
        /// </summary>
        ApplicationShutdown = 2,

        /// <summary>
        /// Ticket generated when an user sign on
        /// </summary>
        SignOn = 3,

        /// <summary>
        /// Ticket generated when an user sign off
        /// </summary>
        SignOff = 4,

        /// <summary>
        /// Ticket generated when an sale (otc) is made
        /// </summary>
        Sale = 5,

        /// <summary>
        /// Ticket generated when a random item is made
        /// </summary>
        ItemInfo = 6,

        /// <summary>
        /// Ticket generated when a transaction is stopped half way
        /// </summary>
        StoppedTransaction = 7,

        /// <summary>
        /// Ticket generated when a refund is made
        /// </summary>
        Refund = 8,

        /// <summary>
        /// Ticket generated when application use as employee sale
        /// </summary>
        EmployeeSale = 9,

        /// <summary>
        /// Ticket generated when a drawer open event takes place
        /// </summary>
        OpenDrawer = 11,

        /// <summary>
        /// Ticket generated when balance user with cassa logins
        /// </summary>
        BalanceSignOn = 12,

        /// <summary>
        /// Ticket generated when balance user with cassa logouts
        /// </summary>
        BalanceSignOff = 13,

        /// <summary>
        /// Ticket generated when balance user do a deposit
        /// </summary>
        BalanceDeposit = 14,

        /// <summary>
        /// Ticket generated when balance user do a cash check
        /// </summary>
        BalanceCheck = 15,

        /// <summary>
        /// Ticket generated when a user clocks in
        /// </summary>
        TimeClockIn = 16,

        /// <summary>
        /// Ticket generated when a user clocks out
        /// </summary>
        TimeClockOut = 17,

        /// <summary>
        /// Ticket generated when a sale is put on hold
        /// </summary>
        TransactionOnHold = 18,

        /// <summary>
        /// Ticket generated when someone tries to continues a sale froom hold
        /// </summary>
        TransactionFromHold = 19,

        /// <summary>
        /// Ticket generated when items are transferd
        /// </summary>
        ItemTransfers = 20,

        /// <summary>
        /// Ticket generated when a user does a eft admin
        /// </summary>
        EftAdmin = 21,

        /// <summary>
        /// Ticket generated when user uses browse journal
        /// </summary>
        BrowseJournal = 22,

        /// <summary>
        /// Ticket generated when a copy of an ticket is printed
        /// </summary>
        TicketCopyPrinted = 23,

        /// <summary>
        /// Ticket generated when a currency rate is manually changed
        /// </summary>
        CurrencyRateChanged = 24,

        /// <summary>
        /// Ticket generated when a currency rate list is printed
        /// </summary>
        CurrencyRatesPrinted = 25,

        /// <summary>
        /// Ticket generated when user locks the pos
        /// </summary>
        Lock = 26,

        /// <summary>
        /// Ticket generated item transfers broken across mutlibrent checkouts
        /// </summary>
        ItemTransfersBroken = 27,

        /// <summary>
        /// Ticket generated when a Stock Depreciation is minted
        /// </summary>
        StockDepreciation = 28,

        /// <summary>
        /// Ticket generated when cash is removed from cash register
        /// </summary>
        CashOut = 40,

        /// <summary>
        /// Ticket generated when a PayInOut is Minted
        /// </summary>
        PayInOut = 41,

        /// <summary>
        /// Ticket generated when items are given to term to do inventory via scratch lottery
        /// </summary>
        ScratchLotteryInventory = 45,

        /// <summary>
        /// Ticket generated when a break starts
        /// </summary>
        BreakStart = 46,

        /// <summary>
        /// Ticket generated when a break ends
        /// </summary>
        BreakEnd = 47,

        /// <summary>
        /// Ticket generated when the operator commission is started
        /// </summary>
        OperatorCommissionStart = 70,

        /// <summary>
        /// Ticket generated when the operator commission is ended
        /// </summary>
        OperatorCommissionEnd = 71,

        /// <summary>
        /// Ticket generated when Eft End Of Day is made
        /// </summary>
        EftEndOfDay = 72,

        /// <summary>
        /// Ticket generated when an End of Day is made
        /// </summary>
        EndOfDayReport = 73,

        /// <summary>
        /// Ticket generated when we print an Access Ticket
        /// </summary>
        AccessTicketsPrinted = 80,

        /// <summary>
        /// Ticket generated when an order reprint is made
        /// </summary>
        OrderReprint = 81,

        // ==================== Special Tickets =====================
        /// <summary>
        /// Ticket generated when an unknown barcode is scanned
        /// </summary>
        UnknownBarcode = 101,

        /// <summary>
        /// Ticket generated when the application encounters unfixable crashes
        /// </summary>
        ApplicationCrash = 102,

        /// <summary>
        /// Ticket generated when importing and incoming ticket fails by for instance corrupt file
        /// </summary>
        TicketImportFailure = 103,

        /// <summary>
        /// Ticket generated when cash count was done but the earlier cash count was canceled
        /// </summary>
        CashcountCancel = 104,

        /// <summary>
        /// Ticket generated when the ticket is printed in preview mode
        /// </summary>
        TicketPreviewPrinted = 105,

        /// <summary>
        /// Ticket generated when the cashcount was skipped due to config
        /// </summary>
        SkippedPerShiftCashcount = 106,

        // ==================== Tools tickets =====================

        /// <summary>
        /// Ticket generated when SignOff was performed using a tool
        /// </summary>
        BalanceSignOffTool = 110,

        /// <summary>
        /// Ticket generated when BalanceDeposit was performed using a tool
        /// </summary>
        BalanceDepositTool = 111,

        /// <summary>
        /// Ticket generated when CashcountCancel was performed using a tool
        /// </summary>
        CashcountCancelTool = 112,

        /// <summary>
        /// Ticket generated when LoyaltyCard was picked up
        /// </summary>
        LoyaltyCardPickup = 120,

        /// <summary>
        /// Ticket generated when on Invoice Sale was performed
        /// </summary>
        OnInvoiceSale = 130,

        /// <summary>
        /// Ticket generated when on Account Sale was performed
        /// </summary>
        OnAccountSale = 131,

        /// <summary>
        /// Ticket generated when balance user to do a deposit from EFT
        /// </summary>
        BalanceEftDeposit = 140,

        /// <summary>
        /// Ticket generated when balance user to do a deposit of non fiscal currency
        /// </summary>
        NonFiscalBalanceDeposit = 141,

        /// <summary>
        /// Generic ticket with information about a sale
        /// </summary>
        SaleInfo = 142,

        /// <summary>
        /// Generic kitchen ticket (SaleInfo is also printed)
        /// </summary>
        KitchenPrint = 143,

        /// <summary>
        /// Ticket generated when payment for an order has been submitted
        /// </summary>
        OrderPayment = 150,

        /// <summary>
        /// Ticket generated when a part of a sale is refunded
        /// </summary>
        PartialRefund = 151,

        /// <summary>
        /// Ticket generated when a payment is refunded
        /// </summary>
        PaymentRefund = 152,

        /// <summary>
        /// Ticket generated when a refund is made without voiding the transaction
        /// </summary>
        RefundNoVoidTrans = 153,

        /// <summary>
        /// Ticket generated when a parked sale is taken up again (its parked order is removed)
        /// </summary>
        ParkedSale = 154,

        /// <summary>
        /// Ticket generated when the lines of an open sale are edited (an unfinished one is kept as parked order)
        /// </summary>
        ItemEdit = 155,
        // the names the till's sale services give the types above
        RECEIPT = Sale,
        RECEIPT_UPFRONT = OrderPayment,
        ArticleVoid = Sale,
        CashDrawer = OpenDrawer,
        Copy = TicketCopyPrinted,
        BalanceShiftStart = BalanceSignOn,
        CASHCOUNT = BalanceSignOff,
        CASHCOUNT_UPFRONT = BalanceSignOn,
        ReceiptOut = SaleInfo,
        KitchenOutAndSale = KitchenPrint,
        PrintTickets = AccessTicketsPrinted,
        FinishOrderWithoutPayment = StoppedTransaction,

        /// <summary>
        /// Ticket generated when a card payment is returned on its own, without its sale
        /// </summary>
        CDCreditCardIndependentReturn = 160,

        /// <summary>
        /// Ticket generated when a voucher is returned
        /// </summary>
        VoucherReturn = 161,

        /// <summary>
        /// Ticket generated when the register is closed
        /// </summary>
        Closing = 162,
    }
}
