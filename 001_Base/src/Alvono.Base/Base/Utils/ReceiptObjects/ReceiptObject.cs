/*
 * Turns the objects of a POS ticket into receipt print lines. Derived receipt sections implement
 * GetPrintLines and can send each ticket object through FormatObject. FormatObject picks a
 * formatter by the object's runtime type, and most formatters just hand off to the object's own
 * GetPrintLines. The base class builds some lines itself: custom payments, balance deposits and
 * withdrawals, and two-column balance-report fields. GetOrderInfoAndCopyTicket finds the order
 * info, falling back to the original ticket when the receipt is a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Common.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;



namespace Alvono.Base.Base.Utils.ReceiptObjects
{
  /// <summary>
  /// Holds no state, so one instance can format any number of tickets; every input comes in through
  /// ReceiptInfo.
  /// </summary>
  public abstract class ReceiptObject
  {
    /// <summary>
    /// Each derived receipt section returns its own block of lines for the ticket carried by
    /// receiptInfo.
    /// </summary>
    public abstract List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo);

    /// <summary>
    /// The case order matters: guarded cases must come before the unguarded case of the same type,
    /// so that a PosTicketCustomerInfo with an empty Name, or a deposit without DepositTotals,
    /// falls through to its fallback. An unmatched type gives a single blank PrintLineText rather
    /// than nothing.
    /// </summary>
    protected IEnumerable<PrintLineBase> FormatObject(PosTicketObject posTicketObject,
      PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
    {
      switch (posTicketObject)
      {
        case PosTicketCashPayment _:
          return FormatPosTicketCashPayment((PosTicketCashPayment) posTicketObject, receiptInfo);
        case PosTicketEftPayment _:
          return FormatPosTicketEftPayment((PosTicketEftPayment) posTicketObject, receiptInfo);
        case PosTicketFoodTicketPayment _:
          return FormatPosTicketFoodTicketPayment((PosTicketFoodTicketPayment) posTicketObject, receiptInfo);
        case PosTicketCustomPayment _:
          return FormatPosTicketCustomPayment((PosTicketCustomPayment) posTicketObject, orderInfo, receiptInfo);
        case PosTicketItemSale posTicketItemSale:
          // This is the only branch whose lines are copied into a list here; the others return the
          // formatter's sequence as it is.
          return FormatPosTicketItemSale(posTicketItemSale, receiptInfo).ToList();
        case PosTicketTotal posTicketTotal:
          return FormatPosTicketTotal(posTicketTotal, receiptInfo);
        case PosTicketInvoicePayment _:
          return FormatPosTicketInvoicePayment((PosTicketInvoicePayment) posTicketObject, receiptInfo);
        case PosTicketCustomerInfo _ when !string.IsNullOrEmpty(((PosTicketCustomerInfo) posTicketObject).Name):
          return FormatPosTicketCustomerInfo((PosTicketCustomerInfo) posTicketObject, receiptInfo);
        case PosTicketCustomerInfo _:
          // A customer info with a null or empty Name still takes up one blank line.
          return new List<PrintLineBase>() {new PrintLineText()};
        case PosTicketOfflineTransaction _:
          return FormatPosTicketOfflineTransaction((PosTicketOfflineTransaction) posTicketObject, receiptInfo);
        // With no DepositTotals the deposit is printed as a single primary-currency amount taken
        // from Value, using the four-argument overload.
        case PosTicketBalanceDeposit _ when !((PosTicketBalanceDeposit) posTicketObject).DepositTotals.Any<CurrencySpecification>():
          return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName,
         ((PosTicketBalanceDeposit) posTicketObject).Remark,
         ((PosTicketBalanceDeposit) posTicketObject).Value, receiptInfo);
        case PosTicketBalanceDeposit _:
          return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName,
         ((PosTicketBalanceDeposit) posTicketObject).Remark,
         ((PosTicketBalanceDeposit) posTicketObject).DepositTotals,
         ((PosTicketBalanceDeposit) posTicketObject).PrimarySpecifications, receiptInfo);
        // EFT deposits always use Value, so they print as a single primary-currency total.
        case PosTicketBalanceEftDeposit _:
          return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName,
         ((PosTicketBalanceEftDeposit) posTicketObject).Remark,
         ((PosTicketBalanceEftDeposit) posTicketObject).Value, receiptInfo);
        case PosTicketTimeClock _:
          return FormatPosTicketTimeClock((PosTicketTimeClock) posTicketObject, receiptInfo);
        case PosTicketTableInfo _:
          return FormatPosTicketTableInfo((PosTicketTableInfo) posTicketObject, receiptInfo);
        default:
          return new List<PrintLineBase>() {new PrintLineText()};
      }
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketItemSale(PosTicketItemSale sale, ReceiptInfo receiptInfo)
    {
      return sale.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketCashPayment(PosTicketCashPayment cashPayment,
      ReceiptInfo receiptInfo)
    {
      return cashPayment.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketEftPayment(PosTicketEftPayment eftPayment,
      ReceiptInfo receiptInfo)
    {
      return eftPayment.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketFoodTicketPayment(PosTicketFoodTicketPayment foodTicketPayment,
      ReceiptInfo receiptInfo)
    {
      return foodTicketPayment.GetPrintLines(receiptInfo);
    }

    /// <summary>
    /// FormatObject does not route to this helper, or to the flight, refund and VAT helpers;
    /// derived classes can call them directly.
    /// </summary>
    protected IEnumerable<PrintLineBase> FormatPosTicketVmrInfo(PosTicketVmrInfo posTicketVmrInfo,
      ReceiptInfo receiptInfo)
    {
      return posTicketVmrInfo.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatFlightInfo(PosTicketFlightInfo flightInfo, ReceiptInfo receiptInfo)
    {
      return flightInfo.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketCustomerInfo(PosTicketCustomerInfo posTicketCustomerInfo,
      ReceiptInfo receiptInfo)
    {
      return posTicketCustomerInfo.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketTimeClock(PosTicketTimeClock posTicketTimeClock,
      ReceiptInfo receiptInfo)
    {
      return posTicketTimeClock.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketTableInfo(PosTicketTableInfo tableInfo,
      ReceiptInfo receiptInfo)
    {
      return tableInfo.GetPrintLines(receiptInfo);
    }

    /// <summary>
    /// Unlike the other helpers, this takes a format string and not the ReceiptInfo.
    /// </summary>
    protected IEnumerable<PrintLineBase> FormatVATLine(PosTicketTaxInfo posTicketTaxInfo, string format)
    {
      return posTicketTaxInfo.GetPrintLines(format);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketOfflineTransaction(
      PosTicketOfflineTransaction posTicketOfflineTransaction, ReceiptInfo receiptInfo)
    {
      return posTicketOfflineTransaction.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketInvoicePayment(PosTicketInvoicePayment posTicketInvoicePayment,
      ReceiptInfo receiptInfo)
    {
      return posTicketInvoicePayment.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketRefundInfo(PosTicketRefundInfo posTicketRefundInfo,
      ReceiptInfo receiptInfo)
    {
      return posTicketRefundInfo.GetPrintLines(receiptInfo);
    }

    protected IEnumerable<PrintLineBase> FormatPosTicketTotal(PosTicketTotal ticketTotal, ReceiptInfo receiptInfo)
    {
      return ticketTotal.GetPrintLines(receiptInfo);
    }

    /// <summary>
    /// The copy marker is returned together with the order info, and may be null when the ticket
    /// has no PosTicketPrintCopy.
    /// </summary>
    protected (PosTicketOrderInfo orderInfo, PosTicketPrintCopy copy) GetOrderInfoAndCopyTicket(
      ReceiptInfo receiptInfo)
    {
      PosTicketPrintCopy copyTicket = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>();
      PosTicketOrderInfo orderInfo =
     receiptInfo.PosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault<PosTicketOrderInfo>();
      // A copy ticket may carry no order info of its own, so the first one on the original ticket
      // is used instead.
      if (orderInfo == null && receiptInfo.IsCopy)
        orderInfo = copyTicket.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault<PosTicketOrderInfo>();
      return (orderInfo, copyTicket);
    }

    /// <summary>
    /// Header on the left, value on the right; decimals are always fixed to two places, so 12.5
    /// prints as "12.50".
    /// </summary>
    protected PrintLineText FormatBalanceReportField(string header, decimal value)
    {
      return new PrintLineText()
      {
        Left = new PrintObject() {Text = header},
        Right = new PrintObject() {Text = value.ToString("0.00")}
      };
    }

    protected PrintLineText FormatBalanceReportField(string header, string value)
    {
      return new PrintLineText()
      {
        Left = new PrintObject() {Text = header},
        Right = new PrintObject() {Text = value}
      };
    }

    /// <summary>
    /// Counts are printed as plain integers with no decimals.
    /// </summary>
    protected PrintLineText FormatBalanceReportFieldCount(string header, int count)
    {
      return new PrintLineText()
      {
        Left = new PrintObject() {Text = header},
        Right = new PrintObject() {Text = count.ToString()}
      };
    }

    private List<PrintLineBase> FormatPosTicketCustomPayment(PosTicketCustomPayment customPayment,
      PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
    {
      return new List<PrintLineBase>()
      {
        new PrintLineText()
        {
          // Without order info the payment's own name is translated and printed; with order info
          // the label is the untranslated literal "Prepayment" or "On account", depending on
          // IsPrepayment.
          Left =  new PrintObject()
          {
            Text = orderInfo == null ? receiptInfo.Translate(customPayment.Name) : orderInfo.IsPrepayment ? "Prepayment" : "On account"
          },
          Right = new PrintObject() {Text = customPayment.Amount.ToString("0.00")}
        }
      };
    }

    /// <summary>
    /// Wraps one amount as a single CurrencySpecification in the primary currency, with the same
    /// value as both Amount and CurrencyAmount, and passes null primary specifications.
    /// </summary>
    private List<PrintLineBase> FormatPosTicketBalanceDeposit(string primaryIsoCode, string sealbag,
      decimal primaryAmount, ReceiptInfo receiptInfo)
    {
      return this.FormatPosTicketBalanceDeposit(primaryIsoCode, sealbag, new List<CurrencySpecification>()
      {
        new CurrencySpecification()
        {
          IsoCode = primaryIsoCode,
          Description = primaryIsoCode,
          Amount = primaryAmount,
          CurrencyAmount = primaryAmount
        }
      }, (List<PrimarySpecification>) null, receiptInfo);
    }

    /// <summary>
    /// Layout: a Deposit or Withdrawal title, a blank line, the primary and foreign totals, a blank
    /// line, the seal bag line, a blank line, then the cash count specification.
    /// </summary>
    private List<PrintLineBase> FormatPosTicketBalanceDeposit(string primaryIsoCode, string sealbag,
      List<CurrencySpecification> totals, List<PrimarySpecification> primarySpecifications, ReceiptInfo receiptInfo)
    {
      // The sign of the summed CurrencyAmount picks the title, and exactly zero counts as a
      // deposit. Example: EUR primary with Amount -50 and USD with Amount -20, whose
      // CurrencyAmounts sum below zero, gives "Withdrawal", then "Total EUR:" 50.00 and a
      // foreign-currency total of 20.00. If no entry matches the primary ISO code, the primary
      // total shows 0.
      List<PrintLineBase> printLineBaseList = new List<PrintLineBase>()
      {
        PrintLineText.CreateLeft(totals.Sum(t => t.CurrencyAmount) >= 0M
     ? receiptInfo.Translate("Deposit")
     : receiptInfo.Translate("Withdrawal")),
        new PrintLineEmpty(1),
        PrintLineBase.FormatTwoColumns(receiptInfo.Translate("Total") + " " + primaryIsoCode + ":",
       Math.Abs(totals.FirstOrDefault((Func<CurrencySpecification, bool>) (t => t.IsoCode == primaryIsoCode))?.Amount ?? 0M).ToString("n2"),
       FontType.Normal)
      };
      // Foreign totals add the absolute Amount of every non-primary entry, so mixed signs do not
      // cancel each other out. Both totals use "n2", which follows culture grouping, unlike the
      // "0.00" used elsewhere.
      printLineBaseList.Add(PrintLineBase.FormatTwoColumns(
     receiptInfo.Translate("Total") + " " + receiptInfo.Translate("Valuta").ToLower() + ":",
     totals.Where<CurrencySpecification>((Func<CurrencySpecification, bool>) (t => t.IsoCode != primaryIsoCode))
    .Sum<CurrencySpecification>((Func<CurrencySpecification, decimal>) (t => Math.Abs(t.Amount))).ToString("n2"),
     FontType.Normal));
      printLineBaseList.Add((PrintLineBase) new PrintLineEmpty(1));
      printLineBaseList.Add((PrintLineBase) PrintLineText.CreateLeft(receiptInfo.Translate("Sealbag") + ": " + sealbag));
      printLineBaseList.Add((PrintLineBase) new PrintLineEmpty(1));
      // The CashcountSpecificationPrint lines go last; primarySpecifications reaches it as null
      // when called through the single-amount overload.
      printLineBaseList.AddRange((IEnumerable<PrintLineBase>) new CashcountSpecificationPrint(primaryIsoCode, totals,
     primarySpecifications).GetPrintLines(receiptInfo));
      return printLineBaseList;
    }
  }
}
