/*
 * Base class for receipt sections that turn the objects on a POS ticket into print lines.
 * FormatObject picks a formatter by the object's runtime type. Most formatters just return the
 * object's own GetPrintLines. Custom payments and balance deposits are built here instead: a
 * deposit with a single amount is wrapped as a one-entry currency list and then printed through
 * the same multi-currency layout. Subclasses implement GetPrintLines and use the protected helpers
 * for order info lookup and two-column balance report fields.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Common.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.Base.Base.Utils.ReceiptObjects
{
    public abstract class ReceiptObject
    {
        /// <summary>
        /// Outputs abstract print lines
        /// </summary>
        /// <param name="receiptInfo"></param>
        public abstract List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo);
        
        /// <summary>
        /// Formats an object from a posTicket in print lines.
        /// </summary>
        /// <param name="posTicketObject"></param>
        /// <param name="orderInfo">can be null if not necessary to use to print.</param>
        /// <param name="receiptInfo"></param>
        protected IEnumerable<PrintLineBase> FormatObject(PosTicketObject posTicketObject, PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
        {
            // The switch takes the first matching case, so if any listed type derives from another
            // listed type, the earlier case wins; reordering cases can change what prints.
            switch (posTicketObject)
            {
                case PosTicketLoyaltyCard card:
                    return FormatPosTicketLoyaltyCard(card, receiptInfo);
                case PosLoyaltyCardPayment loyaltyCardPayment:
                    return FormatPosTicketLoyaltyCardPayment(loyaltyCardPayment, receiptInfo);
                case PosTicketCashPayment cashPayment:
                    return FormatPosTicketCashPayment(cashPayment, receiptInfo);
                case PosTicketEftPayment eftPayment:
                    // A failed EFT payment returns an empty list, so it prints nothing at all, not
                    // even a blank line.
                    if (!eftPayment.Successful)
                    {
                        return new List<PrintLineBase>();
                    }

                    return FormatPosTicketEftPayment(eftPayment, receiptInfo);
                case PosTicketFoodTicketPayment foodTicketPayment:
                    return FormatPosTicketFoodTicketPayment(foodTicketPayment, receiptInfo);
                case PosTicketCustomPayment customPayment:
                    return FormatPosTicketCustomPayment(customPayment, orderInfo, receiptInfo);
                case PosTicketItemSale sale:
                    // Only this branch turns the sequence into a list; the other branches return
                    // whatever the object or helper produced.
                    return FormatPosTicketItemSale(sale, receiptInfo).ToList();
                case PosTicketTotal ticketTotal:
                    return FormatPosTicketTotal(ticketTotal, receiptInfo);
                case PosTicketInvoicePayment posTicketInvoicePayment:
                    return FormatPosTicketInvoicePayment(posTicketInvoicePayment, receiptInfo);
                case PosTicketCustomerInfo posTicketCustomerInfo:
                    // Customer info without a name prints as one empty text line instead of the
                    // customer block.
                    if (!string.IsNullOrEmpty(posTicketCustomerInfo.Name))
                    {
                        return FormatPosTicketCustomerInfo(posTicketCustomerInfo, receiptInfo);
                    }
                    return new List<PrintLineBase>
                    {
                        new PrintLineText()
                    };
                case PosTicketOfflineTransaction posTicketOfflineTransaction:
                    return FormatPosTicketOfflineTransaction(posTicketOfflineTransaction, receiptInfo);
                // The when guard sends deposits with no currency totals to the single-amount
                // overload using Value in the local currency, and the next case catches the rest
                // with their breakdown; the guarded case must stay first or it could never match.
                case PosTicketBalanceDeposit posTicketTimeBalanceDeposit when !posTicketTimeBalanceDeposit.DepositTotals.Any():
                    return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName, posTicketTimeBalanceDeposit.Remark, posTicketTimeBalanceDeposit.Value, receiptInfo);
                case PosTicketBalanceDeposit posTicketTimeBalanceDeposit:
                    return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName, posTicketTimeBalanceDeposit.Remark, posTicketTimeBalanceDeposit.DepositTotals, posTicketTimeBalanceDeposit.PrimarySpecifications, receiptInfo);
                // EFT deposits always take the single-amount path, so their cash count breakdown
                // has exactly one entry and no primary specifications.
                case PosTicketBalanceEftDeposit posTicketBalanceEftDeposit:
                    return FormatPosTicketBalanceDeposit(GlobalConstants.CurrencyShortName, posTicketBalanceEftDeposit.Remark, posTicketBalanceEftDeposit.Value, receiptInfo);
                case PosTicketTimeClock posTicketTimeClock:
                    return FormatPosTicketTimeClock(posTicketTimeClock, receiptInfo);
                case PosTicketTableInfo tableInfo:
                    return FormatPosTicketTableInfo(tableInfo, receiptInfo);
                // Any type without a case here gets one empty text line, including types that have
                // their own Format helper below, such as VMR, flight or refund info.
                default:
                    return new List<PrintLineBase>
                    {
                        new PrintLineText()
                    };
            }
        }

        /// <summary>
        /// These protected formatters forward to the object's GetPrintLines, so subclasses can call
        /// them directly for objects they handle outside FormatObject.
        /// </summary>
        protected IEnumerable<PrintLineBase> FormatPosTicketItemSale(PosTicketItemSale sale, ReceiptInfo receiptInfo)
        {
            return sale.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketLoyaltyCard(PosTicketLoyaltyCard sale, ReceiptInfo receiptInfo)
        {
            return sale.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketLoyaltyCardPayment(PosLoyaltyCardPayment sale, ReceiptInfo receiptInfo)
        {
            return sale.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketCashPayment(PosTicketCashPayment cashPayment, ReceiptInfo receiptInfo)
        {
            return cashPayment.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketEftPayment(PosTicketEftPayment eftPayment, ReceiptInfo receiptInfo)
        {
            return eftPayment.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketFoodTicketPayment(PosTicketFoodTicketPayment foodTicketPayment, ReceiptInfo receiptInfo)
        {
            return foodTicketPayment.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketVmrInfo(PosTicketVmrInfo posTicketVmrInfo, ReceiptInfo receiptInfo)
        {
            return posTicketVmrInfo.GetPrintLines(receiptInfo);
        }
        protected IEnumerable<PrintLineBase> FormatFlightInfo(PosTicketFlightInfo flightInfo, ReceiptInfo receiptInfo)
        {
            return flightInfo.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketCustomerInfo(PosTicketCustomerInfo posTicketCustomerInfo, ReceiptInfo receiptInfo)
        {
            return posTicketCustomerInfo.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketTimeClock(PosTicketTimeClock posTicketTimeClock, ReceiptInfo receiptInfo)
        {
            return posTicketTimeClock.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketTableInfo(PosTicketTableInfo tableInfo, ReceiptInfo receiptInfo)
        {
            return tableInfo.GetPrintLines(receiptInfo);
        }

        /// <summary>
        /// Unlike the other formatters, the tax line takes a format string instead of the receipt
        /// info and passes it on.
        /// </summary>
        protected IEnumerable<PrintLineBase> FormatVATLine(PosTicketTaxInfo posTicketTaxInfo, string format)
        {
            return posTicketTaxInfo.GetPrintLines(format);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketOfflineTransaction(PosTicketOfflineTransaction posTicketOfflineTransaction, ReceiptInfo receiptInfo)
        {
            return posTicketOfflineTransaction.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketInvoicePayment(PosTicketInvoicePayment posTicketInvoicePayment, ReceiptInfo receiptInfo)
        {
            return posTicketInvoicePayment.GetPrintLines(receiptInfo);
        }
        
        protected IEnumerable<PrintLineBase> FormatPosTicketRefundInfo(PosTicketRefundInfo posTicketRefundInfo, ReceiptInfo receiptInfo)
        {
            return posTicketRefundInfo.GetPrintLines(receiptInfo);
        }

        protected IEnumerable<PrintLineBase> FormatPosTicketTotal(PosTicketTotal ticketTotal, ReceiptInfo receiptInfo)
        {
            return ticketTotal.GetPrintLines(receiptInfo);
        }

        /// <summary>
        /// When the ticket has no order info and it is a copy, the order info is read from the
        /// original ticket held by the copy marker; in that case a PosTicketPrintCopy must be on
        /// the ticket, since OriginalPosTicket is read without a null check.
        /// </summary>
        protected (PosTicketOrderInfo orderInfo, PosTicketPrintCopy posTicketPrintCopy) GetOrderInfoAndCopyTicket(ReceiptInfo receiptInfo)
        {
            var posTicketPrintCopy = receiptInfo.PosTicket.GetFirstOfType<PosTicketPrintCopy>();
            var orderInfo = receiptInfo.PosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            if (orderInfo == null && receiptInfo.IsCopy)
            {
                orderInfo = posTicketPrintCopy.OriginalPosTicket.GetObjectsOfType<PosTicketOrderInfo>().FirstOrDefault();
            }
            return (orderInfo, posTicketPrintCopy);
        }

        /// <summary>
        /// "0.00" always gives two decimals and no group separators, e.g. 1234.5 prints as 1234.50
        /// with the culture's decimal separator.
        /// </summary>
        protected PrintLineText FormatBalanceReportField(string header, decimal value)
        {
            return new PrintLineText()
            {
                Left = new PrintObject
                {
                    Text = header
                },
                Right = new PrintObject
                {
                    Text = value.ToString("0.00")
                }
            };
        }

        protected PrintLineText FormatBalanceReportField(string header, string value)
        {
            return new PrintLineText()
            {
                Left = new PrintObject
                {
                    Text = header
                },
                Right = new PrintObject
                {
                    Text = value
                }
            };
        }

        protected PrintLineText FormatBalanceReportFieldCount(string header, int count)
        {
            return new PrintLineText()
            {
                Left = new PrintObject
                {
                    Text = header
                },
                Right = new PrintObject
                {
                    Text = count.ToString()
                }
            };
        }

        /// <summary>
        /// Without order info the label is the translated payment name; with order info it is the
        /// fixed untranslated "Prepayment" or "On account", chosen by IsPrepayment.
        /// </summary>
        private List<PrintLineBase> FormatPosTicketCustomPayment(PosTicketCustomPayment customPayment, PosTicketOrderInfo orderInfo, ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>
            {
                new PrintLineText
                {
                    Left = new PrintObject
                    {
                        Text = orderInfo == null ? receiptInfo.Translate(customPayment.Name) : orderInfo.IsPrepayment ? "Prepayment" : "On account"
                    },
                    Right = new PrintObject
                    {
                        Text = customPayment.Amount.ToString("0.00")
                    }
                }
            };
        }

        /// <summary>
        /// Wraps one amount as a single primary-currency specification whose Amount and
        /// CurrencyAmount are equal, and passes null primary specifications to the list overload.
        /// </summary>
        private List<PrintLineBase> FormatPosTicketBalanceDeposit(string primaryIsoCode, string sealbag, decimal primaryAmount, ReceiptInfo receiptInfo)
        {
            return FormatPosTicketBalanceDeposit(primaryIsoCode, sealbag, new List<CurrencySpecification>
            {
                new CurrencySpecification
                {
                    IsoCode = primaryIsoCode,
                    Description = primaryIsoCode,
                    Amount = primaryAmount,
                    CurrencyAmount = primaryAmount
                }
            },
            null, receiptInfo);
        }

        private List<PrintLineBase> FormatPosTicketBalanceDeposit(string primaryIsoCode, string sealbag, List<CurrencySpecification> totals, List<PrimarySpecification> primarySpecifications, ReceiptInfo receiptInfo)
        {
            List<PrintLineBase> list = new List<PrintLineBase>();
            // The header is chosen from the sign of the summed CurrencyAmount; a sum of exactly
            // zero counts as a deposit.
            list.Add(PrintLineText.CreateLeft((totals.Sum((CurrencySpecification t) => t.CurrencyAmount) >= 0m) ? receiptInfo.Translate("Deposit") : receiptInfo.Translate("Withdrawal")));
            list.Add(new PrintLineEmpty(1));
            // The primary total is the absolute Amount of the first entry with the primary ISO
            // code, or 0 when none exists; "n2" adds group separators, so 1234.5 prints as
            // 1,234.50 in an en-US culture.
            list.Add(PrintLineBase.FormatTwoColumns(receiptInfo.Translate("Total") + " " + primaryIsoCode + ":", Math.Abs(totals.FirstOrDefault((CurrencySpecification t) => t.IsoCode == primaryIsoCode)?.Amount ?? 0m).ToString("n2"), FontType.Normal));
            // Foreign currencies are summed as absolute values, so mixed signs do not cancel:
            // entries of -20 and 30 print as 50.00.
            list.Add(PrintLineBase.FormatTwoColumns(receiptInfo.Translate("Total") + " " + receiptInfo.Translate("Valuta").ToLower() + ":", totals.Where((CurrencySpecification t) => t.IsoCode != primaryIsoCode).Sum((CurrencySpecification t) => Math.Abs(t.Amount)).ToString("n2"), FontType.Normal));
            list.Add(new PrintLineEmpty(1));
            list.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Sealbag") + ": " + sealbag));
            list.Add(new PrintLineEmpty(1));
            // The cash count breakdown is built from the same totals and primary specifications,
            // which are null on the single-amount path.
            list.AddRange(new CashcountSpecificationPrint(primaryIsoCode, totals, primarySpecifications).GetPrintLines(receiptInfo));
            return list;
        }
    }
}
