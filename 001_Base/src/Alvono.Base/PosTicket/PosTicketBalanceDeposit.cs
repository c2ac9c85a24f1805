/*
 * Plain data carriers for till balance operations: cash, non-fiscal and EFT deposits, and the
 * shift balance report with its per-currency, per-card, VAT and ticketing sub-reports. Each ticket
 * object passes its TicketObjectTypes value and a matching name string to the PosTicketObject base
 * constructor. PosTicketBalanceReport holds stored totals and derives CashBalance, EftBalance and
 * CashDifference from them on every read. The VAT helpers collapse either report VAT rows or sale
 * lines into one row per VatId and VatPerc pair. The SWE classes hold count and amount pairs and
 * VAT figures for their own report.
 */
using Alvono.Base.PosTicket.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Both lists start empty, so callers can add deposit totals and specifications without a null
    /// check.
    /// </summary>
    public class PosTicketBalanceDeposit : Base.PosTicketObject
    {
        public List<CurrencySpecification> DepositTotals { get; set; } = new List<CurrencySpecification>();

        public List<PrimarySpecification> PrimarySpecifications { get; set; } = new List<PrimarySpecification>();

        public decimal Value { get; set; }

        public string Remark { get; set; }

        public string CurrencyShortName { get; set; }

        public PosTicketBalanceDeposit() : base(TicketObjectTypes.BalanceDeposit, "BalanceDeposit") { }
    }

    /// <summary>
    /// Carries only an amount and a remark, without the currency totals, specifications or currency
    /// name that PosTicketBalanceDeposit has.
    /// </summary>
    public class PosTicketNonFiscalBalanceDeposit : Base.PosTicketObject
    {
        public decimal Value { get; set; }

        public string Remark { get; set; }

        public PosTicketNonFiscalBalanceDeposit() : base(TicketObjectTypes.NonFiscalBalanceDeposit, "NonFiscalBalanceDeposit") { }
    }

    /// <summary>
    /// Money to put in/was withdrawn from the EFT terminal but is not a payment
    /// </summary>
    public class PosTicketBalanceEftDeposit : Base.PosTicketObject
    {
        public decimal Value { get; set; }

        public string Remark { get; set; }

        public PosTicketBalanceEftDeposit() : base(TicketObjectTypes.BalanceEftDeposit, "BalanceEftDeposit") { }
    }

    /// <summary>
    /// Balance Control
    /// </summary>
    public class PosTicketBalanceReport : Base.PosTicketObject
    {
        /// <summary>
        /// The stored totals are filled in from outside. CashBalance, EftBalance and CashDifference
        /// are recomputed on every read, so they follow any later change to their inputs.
        /// </summary>
        public decimal Total { get; set; }
        public decimal TotalSale { get; set; }
        public decimal TotalRefund { get; set; }

        public Decimal InitialCash { get; set; }
        public Decimal InitialEft { get; set; }

        public Decimal TotalCashPayments { get; set; }
        public Decimal TotalDeposits { get; set; }
        public Decimal TotalWithdrawals { get; set; }

        public Decimal TotalEftDeposits { get; set; }
        public Decimal TotalEftWithdrawals { get; set; }

        public Decimal TotalEftPayments { get; set; }
        public Decimal TotalOtherPayments { get; set; }

        public Decimal TotalDiscount { get; set; }
        public Decimal TotalVat { get; set; }

        public DateTime ShiftStart { get; set; }
        public int ShiftId { get; set; }

        public int TransactionCount { get; set; }

        public int ReturnCount { get; set; }

        public Decimal ReturnAmount { get; set; }

        public int RefundCount { get; set; }
        public int DiscountCount { get; set; }

        public decimal InvoicePaymentAmount { get; set; }

        public int InvoicePaymentCount { get; set; }

        public int EftPaymentCount { get; set; }

        public int CashPaymentCount { get; set; }

        public int OtherPaymentCount { get; set; }

        // Calculated
        public Decimal CashBalance => InitialCash + TotalCashPayments + TotalDeposits + TotalWithdrawals;

        /// <summary>
        /// Adds five stored terms, and CashBalance above adds four in the same way. Withdrawals are
        /// added rather than subtracted, so the result depends on the sign they are stored with.
        /// Example: InitialEft 0, payments 200, other payments 30, deposits 0 and withdrawals
        /// stored as -50 give 180.
        /// </summary>
        public Decimal EftBalance => InitialEft + TotalEftPayments + TotalOtherPayments + TotalEftDeposits + TotalEftWithdrawals;

        public decimal? EnteredCash { get; set; }

        public decimal? ExpectedCash { get; set; }

        /// <summary>
        /// A null entered or expected amount counts as 0. Entered 95 and expected 100 give -5.
        /// Entered null and expected 100 give -100.
        /// </summary>
        public decimal CashDifference => (EnteredCash ?? 0) - (ExpectedCash ?? 0);

        /// <summary>
        /// These sub-reports start null, unlike the list properties below, which all start as empty
        /// lists.
        /// </summary>
        public TicketingBalanceReport TicketingBalanceReport { get; set; }
        public TicketingSWEBalanceReport SWEBalanceReport { get; set; }

        public string TicketNumbers { get; set; }

        public int CustomersCount { get; set; }

        public decimal CustomersAmount { get; set; }

        public decimal Change { get; set; }

        public decimal ItemsCount { get; set; }

        public List<PrimarySpecification> PrimarySpecification { get; set; } = new List<PrimarySpecification>();

        public List<CurrencyCashcount> StartingAmounts { get; set; } = new List<CurrencyCashcount>();

        public List<CurrencyOperationsTotal> CashPayments { get; set; } = new List<CurrencyOperationsTotal>();

        public List<CurrencyOperationsTotal> Deposits { get; set; } = new List<CurrencyOperationsTotal>();

        public List<CurrencyCashcount> EndingAmounts { get; set; } = new List<CurrencyCashcount>();

        public List<TotalEftPayment> EftPayments { get; set; } = new List<TotalEftPayment>();

        /// <summary>
        /// Typed as IList so it can take the result of PosTicketBalanceReportVat.Sum or
        /// FromSaleLines directly.
        /// </summary>
        public IList<PosTicketBalanceReportVat> VatOverview { get; set; } = new List<PosTicketBalanceReportVat>();


        public PosTicketBalanceReport() : base(TicketObjectTypes.BalanceReport, "BalanceReport")
        {
        }
    }

    /// <summary>
    /// A set of counts, totals and sale id and date bounds with no logic. EndDate and CountedDate
    /// are nullable, so an unset date stays null rather than DateTime.MinValue.
    /// </summary>
    public class TicketingBalanceReport
    {
        public decimal TotalPrePayments { get; set; }
        public decimal TotalOnAccountPayments { get; set; }
        public int TicketsCount { get; set; }
        public decimal VoucherPRCPayments { get; set; }
        public int OnAccountVouchersCount { get; set; }
        public int OnAccountETicketsCount { get; set; }
        public decimal TotalOnAccountVouchers { get; set; }
        public decimal TotalOnAccountETickets { get; set; }
        public int PrepaymentsCount { get; set; }
        public int OnAccountPaymentsCount { get; set; }


        public DateTime? EndDate { get; set; }

        public DateTime? CountedDate { get; set; }

        public int FirstSaleId { get; set; }

        public int LastSaleId { get; set; }

        public decimal TotalTurnover { get; set; }
    }

    /// <summary>
    /// VatGroupNumber is not set by either factory below and stays null in their results.
    /// </summary>
    public class PosTicketBalanceReportVat
    {
        public decimal Amount { get; set; }

        public decimal VatAmount { get; set; }

        public decimal VatPerc { get; set; }

        public int VatId { get; set; }

        public string VatGroupNumber { get; set; }

        /// <summary>
        /// Merges rows that share VatId and VatPerc, summing Amount and VatAmount. Groups come out
        /// in the order in which each key first appears, and an empty list gives an empty list.
        /// Example: (1, 21%, 100, 21) and (1, 21%, 50, 10.5) become (1, 21%, 150, 31.5), while a
        /// row with VatId 1 at 9% stays separate.
        /// </summary>
        public static IList<PosTicketBalanceReportVat> Sum(IList<PosTicketBalanceReportVat> list)
        {
            return list.GroupBy(v => new { v.VatId, v.VatPerc })
                .Select(grp => new PosTicketBalanceReportVat
                {
                    VatId = grp.Key.VatId,
                    VatPerc = grp.Key.VatPerc,
                    Amount = grp.Sum(g => g.Amount),
                    VatAmount = grp.Sum(g => g.VatAmount)
                }).ToList();
        }

        /// <summary>
        /// Groups sale lines the same way. Each line adds Price × Qty minus its Discount to Amount,
        /// while VatAmount is taken from the line as it is. Example: price 10, qty 3 and discount 5
        /// add 25 to the group's Amount.
        /// </summary>
        public static IList<PosTicketBalanceReportVat> FromSaleLines(IList<PosTicketItemSale> saleLines)
        {
            return saleLines.GroupBy(sl => new { sl.VatId, sl.VatPerc })
                .Select(grp => new PosTicketBalanceReportVat
                {
                    VatId = grp.Key.VatId,
                    VatPerc = grp.Key.VatPerc,
                    Amount = grp.Sum(g => (g.Price * g.Qty) - g.Discount),
                    VatAmount = grp.Sum(g => g.VatAmount)
                }).ToList();
        }
    }

    /// <summary>
    /// The list properties here start null, unlike the lists of PosTicketBalanceReport.
    /// </summary>
    public class TicketingSWEBalanceReport
    {
        public string CorporateIdentity { get; set; }
        public DateTime Created { get; set; }
        public DateTime Date { get; set; }
        public string ReportName { get; set; }
        public int? SequenceNumber { get; set; }
        public string IdentityNumber { get; set; }
        public decimal TotalSalesAmount { get; set; }
        public List<SWEBalanceReportCountAmount> TotalSalesAmountByGroups { get; set; }
        public List<SWEBalanceReportVAT> VatAmounts { get; set; }
        public decimal PettyCash { get; set; }
        public int GoodsSoldCount { get; set; }
        public int ServicesSoldCount { get; set; }
        public int CashReceiptCount { get; set; }
        public int DrawerOpenings { get; set; }
        public SWEBalanceReportCountAmount ReceiptCopyCount { get; set; }
        public SWEBalanceReportCountAmount RegistrationsInPracticeModeAndAmount { get; set; }
        public List<SWEBalanceReportCountAmount> SalesByPaymentType { get; set; }
        public SWEBalanceReportCountAmount ReturnsAndAmounts { get; set; }
        public decimal DiscountProvided { get; set; }
        public SWEBalanceReportCountAmount OtherRegistrations { get; set; }
        public SWEBalanceReportCountAmount UncompletedSales { get; set; }
        public decimal GrandTotals { get; set; }
        public decimal GrandReturns { get; set; }
        /// <summary>
        /// Always GrandTotals minus GrandReturns, for example 1000 - 50 = 950. The setter discards
        /// any value written to it.
        /// </summary>
        public decimal GrandTotalNet { get => GrandTotals - GrandReturns; set { } }
    }

    public class SWEBalanceReportCountAmount
    {
        public int Count { get; set; }

        public decimal Amount { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Only the three-argument constructor is public, so other code must give count, amount and
        /// description together.
        /// </summary>
        private SWEBalanceReportCountAmount()
        {
        }

        public SWEBalanceReportCountAmount(int count, decimal amount, string description)
        {
            Count = count;
            Amount = amount;
            Description = description;
        }
    }

    /// <summary>
    /// Values here are double, while the other report types use decimal.
    /// </summary>
    public class SWEBalanceReportVAT
    {
        public double VatRate { get; set; }

        public double VatAmount { get; set; }

        public double VatBase { get; set; }

        private SWEBalanceReportVAT()
        {
        }

        /// <summary>
        /// VatBase keeps its default of 0 with this overload.
        /// </summary>
        public SWEBalanceReportVAT(double vatRate, double vatAmount)
        {
            VatRate = vatRate;
            VatAmount = vatAmount;
        }

        public SWEBalanceReportVAT(double vatRate, double vatAmount, double vatBase)
        {
            VatRate = vatRate;
            VatAmount = vatAmount;
            VatBase = vatBase;
        }

        /// <summary>
        /// Writes rate and amount, but not VatBase, with two decimals, a comma as decimal mark and
        /// a semicolon between them. Rate 25 and amount 12.5 give "25,00;12,50". F2 follows the
        /// current culture, and the Replace turns a dot mark into a comma.
        /// </summary>
        public override string ToString()
        {
            return $"{VatRate.ToString("F2").Replace(".", ",")};{VatAmount.ToString("F2").Replace(".", ",")}";
        }
    }

    public class PrimarySpecification
    {
        public int Qty { get; set; }

        public decimal Unit { get; set; }
    }

    public class CurrencySpecification
    {
        public string IsoCode { get; set; }
        public string Description { get; set; }

        public decimal CurrencyAmount { get; set; }
        public decimal Amount { get; set; }
    }

    public class CurrencyCashcount
    {
        public string IsoCode { get; set; }
        public string Description { get; set; }

        public decimal Amount { get; set; }

        public Decimal CurrencyAmount { get; set; }

        public Decimal AmountPos { get; set; }

        public Decimal CurrencyAmountPos { get; set; }
    }

    public class CurrencyOperationsTotal
    {
        public string IsoCode { get; set; }
        public string Description { get; set; }

        public decimal Amount { get; set; }

        public Decimal CurrencyAmount { get; set; }

        public int Count { get; set; }
    }

    public class TotalEftPayment
    {
        public string CardName { get; set; }

        public Int32 NumberOfTransactions { get; set; }

        public Decimal TotalAmount { get; set; }
    }
}
