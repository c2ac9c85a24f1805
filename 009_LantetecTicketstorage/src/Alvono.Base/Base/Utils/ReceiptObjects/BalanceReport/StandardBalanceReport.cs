/*
 * Builds the printable lines of a balance report from the first balance-report ticket found in the
 * receipt info. A cash-count ticket yields only an entered amount and a difference and returns
 * early. Any other ticket yields totals, a transaction table, a payments table broken down by card
 * name, ticketing sections when ticketing data exists, a turnover line, an optional VAT table,
 * cash figures and, in one end-of-shift case, a per-currency cash specification. PrtTaxInfoLine
 * formats one VAT row using the column format string that GetPrintLines builds from the print
 * width.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.PrintObjects;
using Alvono.Base.Base.Translation;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport {
    public class StandardBalanceReport : ReceiptObject {
        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo) {
            // Everything below reads from this one ticket and dereferences it with no null check,
            // so the receipt must contain a balance-report ticket.
            PosTicketBalanceReport posTicket = receiptInfo.PosTicket.GetFirstOfType<PosTicketBalanceReport>();

            // Ticketing amounts count as 0 when TicketingBalanceReport is null. For example, cash
            // 100.00, EFT 50.00, other 0.00 and no ticketing report give 150.00. The same total is
            // printed twice: near the top and after the payment sections.
            decimal totalTurnover = posTicket.TotalCashPayments +
                                    posTicket.TotalEftPayments +
                                    posTicket.TotalOtherPayments +
                                    (posTicket.TicketingBalanceReport?.TotalPrePayments ?? 0M) +
                                    (posTicket.TicketingBalanceReport?.TotalOnAccountVouchers ?? 0M) +
                                    (posTicket.TicketingBalanceReport?.TotalOnAccountETickets ?? 0M);

            List<PrintLineBase> printLines = new List<PrintLineBase>();

            // A cash count prints only these two fields and skips everything else. A null
            // EnteredCash is printed as 0.
            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.CashCount) {
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Entered") + ":", posTicket.EnteredCash.GetValueOrDefault()));
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Difference") + ":", posTicket.CashDifference));

                return printLines;
            }

            // Translate may return null here, and the empty string stands in so the header line
            // still gets text.
            printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Totals") ?? "", 22, FontType.Arial30, TextAlign.Left));

            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Turnover"), totalTurnover));

            // The ticket count from the ticketing report wins when that report exists. Otherwise
            // TransactionCount is used, and an "x" is appended either way.
            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("TransactionCount"), $"{posTicket.TicketingBalanceReport?.TicketsCount ?? posTicket.TransactionCount}x"));

            // The header, count and value lists are three stacked rows of one table. A column at
            // one index in one list lines up with the same index in the others. That is why the
            // Discounts column is added or skipped under the same condition in all three lists.
            PrintLineColumns transactionInfoRow = new PrintLineColumns();

            List<PrintColumn> headerRow = new List<PrintColumn>();
            headerRow.Add(new PrintColumn { Text = receiptInfo.Translate("TurnoverRefund"), TextAlign = TextAlign.Left, Width = 45 });
            headerRow.Add(new PrintColumn { Text = receiptInfo.Translate("TurnoverReturn"), TextAlign = TextAlign.Left, Width = 45 });
            headerRow.Add(new PrintColumn { Text = receiptInfo.Translate("Customers"), TextAlign = TextAlign.Left, Width = 45 });
            if (posTicket.TicketingBalanceReport == null) {
                headerRow.Add(new PrintColumn { Text = receiptInfo.Translate("Discounts"), TextAlign = TextAlign.Left, Width = 45 });
            }
            headerRow.Add(new PrintColumn { Text = receiptInfo.Translate("Change"), TextAlign = TextAlign.Left, Width = 45 });

            List<PrintColumn> countRow = new List<PrintColumn>();
            countRow.Add(new PrintColumn { Text = $"{posTicket.RefundCount} x", TextAlign = TextAlign.Left, Width = 18 });
            countRow.Add(new PrintColumn { Text = $"{posTicket.ReturnCount} x", TextAlign = TextAlign.Left, Width = 18 });
            countRow.Add(new PrintColumn { Text = $"{posTicket.CustomersCount} x", TextAlign = TextAlign.Left, Width = 18 });
            if (posTicket.TicketingBalanceReport == null) {
                countRow.Add(new PrintColumn { Text = $"{posTicket.DiscountCount} x", TextAlign = TextAlign.Left, Width = 18 });
            }
            // Change has no count, so an empty cell keeps the Change column aligned across the
            // three rows.
            countRow.Add(new PrintColumn { Text = "", TextAlign = TextAlign.Left, Width = 18 });

            List<PrintColumn> valueRow = new List<PrintColumn>();
            // Amounts use two fixed decimals and are right-aligned, unlike the left-aligned counts
            // above them.
            valueRow.Add(new PrintColumn { Text = posTicket.TotalRefund.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 });
            valueRow.Add(new PrintColumn { Text = posTicket.ReturnAmount.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 });
            valueRow.Add(new PrintColumn { Text = posTicket.CustomersAmount.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 });
            if (posTicket.TicketingBalanceReport == null) {
                valueRow.Add(new PrintColumn { Text = posTicket.TotalDiscount.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 });
            }
            valueRow.Add(new PrintColumn { Text = posTicket.Change.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 });

            transactionInfoRow.Columns = new List<List<PrintColumn>> { headerRow, countRow, valueRow };

            printLines.Add(transactionInfoRow);

            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Deposits"), posTicket.TotalDeposits));
            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Withdrawal"), posTicket.TotalWithdrawals));
            // The "0.##" format drops trailing zeros, so 3.50 prints as "3.5" and 4 prints as "4".
            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("ItemsCount"), posTicket.ItemsCount.ToString("0.##")));
            if (posTicket.TicketingBalanceReport == null) {
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("TicketNumbers"), posTicket.TicketNumbers));
            }

            printLines.Add(PrintLineBase.EmptyLines());
            printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Payments") ?? "", 22, FontType.Arial30, TextAlign.Left));

            PrintLineColumns paymentRow = new PrintLineColumns();

            List<PrintColumn> paymentHeaderRow = new List<PrintColumn>();
            paymentHeaderRow.Add(new PrintColumn { Text = receiptInfo.Translate("CashPayments"), TextAlign = TextAlign.Left, Width = 45 });
            paymentHeaderRow.Add(new PrintColumn { Text = receiptInfo.Translate("CreditCards"), TextAlign = TextAlign.Left, Width = 45 });
            paymentHeaderRow.Add(new PrintColumn { Text = receiptInfo.Translate("OtherPayments"), TextAlign = TextAlign.Left, Width = 45 });

            List<PrintColumn> paymentCountRow = new List<PrintColumn>();
            paymentCountRow.Add(new PrintColumn { Text = $"{posTicket.CashPaymentCount} x", TextAlign = TextAlign.Left, Width = 18 });
            paymentCountRow.Add(new PrintColumn { Text = $"{posTicket.EftPaymentCount} x", TextAlign = TextAlign.Left, Width = 18 });
            paymentCountRow.Add(new PrintColumn { Text = $"{posTicket.OtherPaymentCount} x", TextAlign = TextAlign.Left, Width = 18 });

            List<PrintColumn> paymentValueRow = new List<PrintColumn>();
            paymentValueRow.Add(new PrintColumn { Text = $"{posTicket.TotalCashPayments.ToString("0.00")}", TextAlign = TextAlign.Right, Width = 35 });
            paymentValueRow.Add(new PrintColumn { Text = $"{posTicket.TotalEftPayments.ToString("0.00")}", TextAlign = TextAlign.Right, Width = 35 });
            paymentValueRow.Add(new PrintColumn { Text = $"{posTicket.TotalOtherPayments.ToString("0.00")}", TextAlign = TextAlign.Right, Width = 35 });

            // EFT payments are grouped by CardName, and each card adds one indented column to all
            // three payment rows, keeping them aligned. Records sharing a card name are summed.
            // For example, Visa records of 3 x 30.00 and 2 x 20.00 give "5 x" and "50.00". These
            // columns use a count width of 20 and a left-aligned value, unlike the fixed columns
            // before them.
            if (posTicket.EftPayments.Count > 0) {
                foreach (IGrouping<string, TotalEftPayment> cardToCount in posTicket.EftPayments.GroupBy(p => p.CardName)) {
                    paymentHeaderRow.Add(new PrintColumn { Text = $"  {cardToCount.Key}", TextAlign = TextAlign.Left, Width = 45 });
                    paymentCountRow.Add(new PrintColumn { Text = $"{cardToCount.Sum(x => x.NumberOfTransactions)} x", TextAlign = TextAlign.Left, Width = 20 });
                    paymentValueRow.Add(new PrintColumn { Text = $"{cardToCount.Sum(x => x.TotalAmount).ToString("0.00")}", TextAlign = TextAlign.Left, Width = 35 });
                }
            }

            paymentRow.Columns = new List<List<PrintColumn>> { paymentHeaderRow, paymentCountRow, paymentValueRow };

            printLines.Add(paymentRow);
            
            // The three ticketing sections appear only when a ticketing report exists. Each prints
            // its count with "x" as the label and its total as the value. Inside these blocks the
            // null-conditional fallbacks to 0 never take effect, because the report has just been
            // checked.
            if (posTicket.TicketingBalanceReport != null) {
                printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("PrePayments")));
                printLines.Add(FormatBalanceReportField($"{posTicket.TicketingBalanceReport?.PrepaymentsCount ?? 0}x", posTicket.TicketingBalanceReport?.TotalPrePayments ?? 0M));
            }

            if (posTicket.TicketingBalanceReport != null) {
                printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("FullyPaidVouchers")));
                printLines.Add(FormatBalanceReportField($"{posTicket.TicketingBalanceReport?.OnAccountVouchersCount ?? 0}x", posTicket.TicketingBalanceReport?.TotalOnAccountVouchers ?? 0M));
            }
            
            if (posTicket.TicketingBalanceReport != null) {
                printLines.Add(PrintLineBase.EmptyLines());
                printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("ETickets")));
                printLines.Add(FormatBalanceReportField($"{posTicket.TicketingBalanceReport?.OnAccountETicketsCount ?? 0}x", posTicket.TicketingBalanceReport?.TotalOnAccountETickets ?? 0M));
            }

            printLines.Add(PrintLineText.CreateRight("------"));

            // This repeats the turnover computed at the top of the method, which includes the
            // ticketing amounts.
            printLines.Add(PrintLineText.CreateRight(receiptInfo.Translate("Turnover") + ": " + totalTurnover.ToString("0.00")));

            printLines.Add(PrintLineBase.EmptyLines());

            // The VAT table needs both the UseVat setting and at least one VAT entry. Column
            // widths are 15, 35, 15 and 35 percent of the print width, truncated. For 48
            // characters that gives 7, 16, 7 and 16, which total 46, so the row can be slightly
            // narrower than the paper.
            if (receiptInfo.UseVat && posTicket.VatOverview.Any()) {
                int percWidth = (int)(receiptInfo.PrintWidthInChars * 0.15);
                int amountWidth = (int)(receiptInfo.PrintWidthInChars * 0.35);
                int vatWidth = (int)(receiptInfo.PrintWidthInChars * 0.15);
                int totalWidth = (int)(receiptInfo.PrintWidthInChars * 0.35);

                // A positive alignment such as {0,7} right-aligns each value by padding it to that
                // width. A longer value is not cut, so it pushes the following columns right.
                string vatTableHeaderFormat = $"{{0,{percWidth}}}{{1,{amountWidth}}}{{2,{vatWidth}}}{{3,{totalWidth}}}";
                string lineFormat = $"{{0,{percWidth}}}{{1,{amountWidth}}}{{2,{vatWidth}}}{{3,{totalWidth}}}";

                // The rate label gets two trailing spaces. Because the label is right-aligned, it
                // ends two characters before its column edge.
                printLines.Add(new PrintLineText {
                    Center = new PrintObject {
                        Text = string.Format(vatTableHeaderFormat, receiptInfo.Translate("Rate") + "  ", receiptInfo.Translate("Exclusive") ?? "", receiptInfo.Translate("VAT") ?? "",
                            receiptInfo.Translate("Total") ?? "")
                    }
                });
                // One line is printed per VAT entry, in the order the entries appear in the list.
                posTicket.VatOverview.ForEach(x => { printLines.Add(PrtTaxInfoLine(x, lineFormat)); });

                printLines.Add(PrintLineBase.EmptyLines());
            }

            printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Cashcount") + ":", 22, FontType.Arial30, TextAlign.Left));
            // The starting balance is the entry whose IsoCode matches the receipt currency. If no
            // entry matches, 0 is printed.
            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("StartingBalance") + ":", posTicket.StartingAmounts.FirstOrDefault(x => x.IsoCode == receiptInfo.CurrencyShortName)?.Amount ?? 0M));
            printLines.Add(FormatBalanceReportField(receiptInfo.Translate("EndBalance") + ":", posTicket.CashBalance));
            // Counted cash and the difference are printed only at end of shift and only when
            // entering the amount is not optional.
            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.EndOfShift && receiptInfo.EnforceEnterAmount != EnforceEnterAmountEnum.Optional) {
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("TotalCounted") + ":", posTicket.EnteredCash.GetValueOrDefault()));
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Difference") + ":", posTicket.CashDifference));
            }
            // This check does not depend on ticket type. At end of shift with non-optional entry
            // and a non-specification entry mode, both TotalCounted and Entered print the same
            // EnteredCash value.
            if (receiptInfo.CashcountEntry != CashcountEntryEnum.Specification) {
                printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Entered") + ":", posTicket.EnteredCash.GetValueOrDefault()));
            }

            printLines.Add(PrintLineBase.EmptyLines());

            // The currency breakdown needs all four conditions: end of shift, non-optional entry,
            // at least one ending amount, and specification entry mode.
            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.EndOfShift && receiptInfo.EnforceEnterAmount != EnforceEnterAmountEnum.Optional &&
                posTicket.EndingAmounts.Any() && receiptInfo.CashcountEntry == CashcountEntryEnum.Specification) {
                printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("CashSpecification") ?? "", 22, FontType.Arial30, TextAlign.Left));
                // Ending amounts are copied field by field into CurrencySpecification objects for
                // the specification printer.
                List<CurrencySpecification> currencySpecifications = posTicket.EndingAmounts.Select(ea => new CurrencySpecification {
                    IsoCode = ea.IsoCode,
                    Description = ea.Description,
                    Amount = ea.Amount,
                    CurrencyAmount = ea.CurrencyAmount
                }).ToList();

                // The currency name passed here comes from GlobalConstants, while the starting
                // balance above matches on receiptInfo.CurrencyShortName. The specification lines
                // are appended after the cash figures.
                List<PrintLineBase> lines = new CashcountSpecificationPrint(GlobalConstants.CurrencyShortName, currencySpecifications, posTicket.PrimarySpecification).GetPrintLines(receiptInfo);
                printLines.AddRange(lines);
            }

            return printLines;
        }

        /// <summary>
        /// The exclusive amount is derived as Amount minus VatAmount. For example, VatPerc 21,
        /// Amount 121.00 and VatAmount 21.00 print as "21.00%", "100.00", "21.00" and "121.00",
        /// each placed by the caller's column format.
        /// </summary>
        internal static PrintLineText PrtTaxInfoLine(PosTicketBalanceReportVat posTicketTaxInfo, string format) {
            return new PrintLineText {
                Center = new PrintObject {
                    Text = string.Format(format, posTicketTaxInfo.VatPerc.ToString("0.00") + "%",
                        (posTicketTaxInfo.Amount - posTicketTaxInfo.VatAmount).ToString("0.00"), posTicketTaxInfo.VatAmount.ToString("0.00"), posTicketTaxInfo.Amount.ToString("0.00"))
                }
            };
        }
    }
}
