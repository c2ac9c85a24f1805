/*
 * Builds the balance report from the first PosTicketBalanceReport on the ticket. A sign-on ticket
 * gets only the entered cash and the difference. Other tickets get, in order: totals, a column
 * block of refunds, returns, customers and change, then payments, ticketing sections, a VAT table,
 * the cash count and an optional detailed cash specification that CashcountSpecificationPrint
 * builds. Whether TicketingBalanceReport is null decides the layout: without it there are discount
 * and ticket-number fields, and with it there are prepayment, voucher and e-ticket sections.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport
{
	public  class StandardBalanceReport : ReceiptObject
	{

		public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
		{
			PosTicketBalanceReport positicket = receiptInfo.PosTicket.GetFirstOfType<PosTicketBalanceReport>();
			// Missing ticketing figures count as zero, so without a ticketing report cash 100 +
			// EFT 50 + other 0 gives 150. The same value is printed under Totals and again after
			// the payments.
			decimal turnover = positicket.TotalCashPayments + positicket.TotalEftPayments + positicket.TotalOtherPayments + (positicket.TicketingBalanceReport?.TotalPrePayments ?? 0) + (positicket.TicketingBalanceReport?.TotalOnAccountVouchers ?? 0) + (positicket.TicketingBalanceReport?.TotalOnAccountETickets ?? 0);
			
			var printLines = new List<PrintLineBase>();

			// Sign-on stops here, so none of the sections below appear on it.
			if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.BalanceSignOn)
			{
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Entered") + ":", positicket.EnteredCash ?? 0));
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Difference") + ":", positicket.CashDifference));
				return printLines;
			}

			printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Totals") ?? "", 22, FontType.Bold));
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Turnover"), turnover));
				 
			printLines.Add(
				FormatBalanceReportField(
					receiptInfo.Translate("TransactionCount"),
					$"{positicket.TicketingBalanceReport?.TicketsCount ?? positicket.TransactionCount}x"));

			// PrintLineColumns holds three parallel rows (caption, count, amount). Every row that
			// gets a column under a condition must get one under the same condition, or captions
			// and values shift out of place.
			var bottomHalfColumns = new PrintLineColumns();
			var topHalfRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = receiptInfo.Translate("TurnoverRefund"),
					TextAlign = TextAlign.Left,
					Width = 45,
				},
				new PrintColumn
				{
					Text = receiptInfo.Translate("TurnoverReturn"),
					TextAlign = TextAlign.Left,
					Width = 45,
				},
				new PrintColumn
				{
					Text = receiptInfo.Translate("Customers"),
					TextAlign = TextAlign.Left,
					Width = 45,
				}
			};

			if (positicket.TicketingBalanceReport == null)
			{
				topHalfRow.Add(new PrintColumn
				{
					Text = receiptInfo.Translate("Discounts"),
					TextAlign = TextAlign.Left,
					Width = 45,
				});
			}

			topHalfRow.Add(new PrintColumn
			{
				Text = receiptInfo.Translate("Change"),
				TextAlign = TextAlign.Left,
				Width= 45,
			});


			var middleHalfRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = $"{positicket.RefundCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				},
				new PrintColumn
				{
					Text = $"{positicket.ReturnCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				},
				new PrintColumn
				{
					Text = $"{positicket.CustomersCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				}
			};

			if (positicket.TicketingBalanceReport == null)
			{
				middleHalfRow.Add(new PrintColumn
				{
					Text = $"{positicket.DiscountCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				});
			}

			// An empty count cell keeps the middle row as long as the caption and amount rows for
			// the Change column.
			middleHalfRow.Add(new PrintColumn
			{
				Text = "",
				TextAlign = TextAlign.Left,
				Width= 18,
			});

				
			var bottomHalfRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = positicket.TotalRefund.ToString("0.00"),
					TextAlign = TextAlign.Right,
					Width = 35
				},
				new PrintColumn
				{
					Text = positicket.ReturnAmount.ToString("0.00"),
					TextAlign = TextAlign.Right,
					Width = 35
				},
				new PrintColumn
				{
					Text = positicket.CustomersAmount.ToString("0.00"),
					TextAlign = TextAlign.Right,
					Width = 35
				}
			};

			if (positicket.TicketingBalanceReport == null)
			{
				bottomHalfRow.Add(new PrintColumn
				{
					Text = positicket.TotalDiscount.ToString("0.00"),
					TextAlign = TextAlign.Right,
					Width = 35
				});
			}

			bottomHalfRow.Add(new PrintColumn
			{
				Text = positicket.Change.ToString("0.00"),
				TextAlign = TextAlign.Right,
				Width = 35
			});
				
			bottomHalfColumns.Columns = new List<List<PrintColumn>> { topHalfRow, middleHalfRow, bottomHalfRow };
			printLines.Add(bottomHalfColumns);
			
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Deposits"), positicket.TotalDeposits));
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Withdrawal"), positicket.TotalWithdrawals));
			// "0.##" drops trailing zeros, so 3 prints as "3" and 2.5 as "2.5".
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("ItemsCount"), positicket.ItemsCount.ToString("0.##")));

			if (positicket.TicketingBalanceReport == null)
			{
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("TicketNumbers"), positicket.TicketNumbers));
			}

			printLines.Add(PrintLineBase.EmptyLines(1));
			
			printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Payments") ?? "", 22, FontType.Bold));

			var paymentsPrintLines = new PrintLineColumns();
			var paymentTopRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = receiptInfo.Translate("CashPayments"),
					TextAlign = TextAlign.Left,
					Width = 45
				},
				new PrintColumn
				{
					Text = receiptInfo.Translate("CreditCards"),
					TextAlign = TextAlign.Left,
					Width = 45
				},
				new PrintColumn { Text = receiptInfo.Translate("OtherPayments"), TextAlign = TextAlign.Left, Width = 45 }
			};

			var paymentMiddleRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = $"{positicket.CashPaymentCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				},
				new PrintColumn
				{
					Text = $"{positicket.EftPaymentCount} x",
					TextAlign = TextAlign.Left,
					Width = 18
				},
				new PrintColumn { Text = $"{positicket.OtherPaymentCount} x", TextAlign = TextAlign.Left, Width = 18 }
			};
				
			var paymentBottomRow = new List<PrintColumn>
			{
				new PrintColumn
				{
					Text = positicket.TotalCashPayments.ToString("0.00") ,
					TextAlign = TextAlign.Right,
					Width = 35
				},
				new PrintColumn
				{
					Text = positicket.TotalEftPayments.ToString("0.00"),
					TextAlign = TextAlign.Right,
					Width = 35
				},
				new PrintColumn { Text = positicket.TotalOtherPayments.ToString("0.00"), TextAlign = TextAlign.Right, Width = 35 }
			};

			// Each distinct card name adds one indented column to all three payment rows. Counts
			// and amounts are summed across payments that share that card name.
			if (positicket.EftPayments.Count > 0)
			{
				foreach (var payment in positicket.EftPayments.GroupBy(p => p.CardName))
				{
					paymentTopRow.Add(new PrintColumn
					{
						Text = "  " + payment.Key,
						TextAlign = TextAlign.Left,
						Width = 45
					});

					paymentMiddleRow.Add(new PrintColumn
					{
						Text = $"{payment.Sum(x => x.NumberOfTransactions)} x",
						TextAlign = TextAlign.Left,
						Width = 20
					});

					paymentBottomRow.Add(new PrintColumn
					{
						Text = payment.Sum(x => x.TotalAmount).ToString("0.00"),
						TextAlign = TextAlign.Left,
						Width = 35
					});
				}
			}
				
			paymentsPrintLines.Columns = new List<List<PrintColumn>> { paymentTopRow, paymentMiddleRow, paymentBottomRow };
			printLines.Add(paymentsPrintLines);

			// These three ticketing sections each print a count label such as "4x" with the
			// matching total, and appear only when a ticketing report exists.
			if (positicket.TicketingBalanceReport != null)
			{
				printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("PrePayments")));
				printLines.Add(
					FormatBalanceReportField(
						$"{positicket.TicketingBalanceReport?.PrepaymentsCount ?? 0}x",
						positicket.TicketingBalanceReport?.TotalPrePayments ?? 0));
			}

			if (positicket.TicketingBalanceReport != null)
			{
				printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("FullyPaidVouchers")));
				printLines.Add(
					FormatBalanceReportField(
						$"{positicket.TicketingBalanceReport?.OnAccountVouchersCount ?? 0}x",
						positicket.TicketingBalanceReport?.TotalOnAccountVouchers ?? 0));

			}

			if (positicket.TicketingBalanceReport != null)
			{
				printLines.Add(PrintLineBase.EmptyLines(1));
				printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("ETickets")));
				printLines.Add(
					FormatBalanceReportField(
						$"{positicket.TicketingBalanceReport?.OnAccountETicketsCount ?? 0}x",
						positicket.TicketingBalanceReport?.TotalOnAccountETickets ?? 0));
			}

			// A right-aligned rule and the turnover repeat the value computed at the start under
			// the payment block.
			printLines.Add(PrintLineText.CreateRight("------"));
			printLines.Add(PrintLineText.CreateRight(receiptInfo.Translate("Turnover") + ": " + turnover.ToString("0.00")));
				
			printLines.Add(PrintLineBase.EmptyLines(1));

			// The VAT table is printed only when VAT is enabled and the overview has at least one
			// rate.
			if (receiptInfo.UseVat && positicket.VatOverview.Any())
			{
				// Columns take 23%, 23%, 23% and 30% of the print width, truncated; at 48
				// characters that is 11, 11, 11 and 14. The positive alignment values in the
				// format right-align each field.
				var columnWidth1 = (int)(receiptInfo.PrintWidthInChars * 0.23);
				var columnWidth2 = (int)(receiptInfo.PrintWidthInChars * 0.23);
				var columnWidth3 = (int)(receiptInfo.PrintWidthInChars * 0.23);
				var columnWidth4 = (int)(receiptInfo.PrintWidthInChars * 0.3);

				var format =
					$"{{0,{columnWidth1}}}{{1,{columnWidth2}}}{{2,{columnWidth3}}}{{3,{columnWidth4}}}";

				// Holds the same format as the header, so the rate lines line up under the
				// captions.
				var lineFormat =
					$"{{0,{columnWidth1}}}{{1,{columnWidth2}}}{{2,{columnWidth3}}}{{3,{columnWidth4}}}";
					
				printLines.Add(new PrintLineText
				{
					Center = new PrintObject
					{
						Text = string.Format(format,
							receiptInfo.Translate("Rate") + "  ", receiptInfo.Translate("Exclusive") ?? "", receiptInfo.Translate("VAT") ?? "", receiptInfo.Translate("Total") ?? "")
					}
				});

				positicket.VatOverview.ForEach(x =>
				{
					printLines.Add(CreateVatOverviewLine(x, lineFormat));
				});
				printLines.Add(PrintLineBase.EmptyLines(1));
			}

			printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("Cashcount") + ":", 22, FontType.Bold));
			// The starting balance is the amount whose ISO code matches the receipt currency; if
			// no amount matches, 0 is printed.
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("StartingBalance") + ":", positicket.StartingAmounts.FirstOrDefault(x => x.IsoCode == receiptInfo.CurrencyShortName)?.Amount ?? 0));
			printLines.Add(FormatBalanceReportField(receiptInfo.Translate("EndBalance") + ":", positicket.CashBalance));
			// Counted cash and the difference appear only on sign-off when EnforceEnterAmount is
			// non-zero.
			if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.BalanceSignOff && receiptInfo.EnforceEnterAmount != 0)
			{
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("TotalCounted") + ":", positicket.EnteredCash ?? 0));
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Difference") + ":", positicket.CashDifference));
			}

			// In any entry mode other than Detailed, the entered cash is printed as a single
			// figure.
			if (receiptInfo.CashcountEntry != CashcountEntryEnum.Detailed)
			{
				printLines.Add(FormatBalanceReportField(receiptInfo.Translate("Entered") + ":", positicket.EnteredCash ?? 0));
			}

			printLines.Add(PrintLineBase.EmptyLines(1));

            // The detailed specification needs all four conditions: sign-off, an enforced amount,
            // at least one ending amount and Detailed entry mode. Ending amounts are copied into
            // CurrencySpecification objects, and GlobalConstants.CurrencyShortName is passed as
            // the primary currency.
            if (receiptInfo.PosTicket.TicketTypeEnum == TicketTypeEnum.BalanceSignOff && receiptInfo.EnforceEnterAmount != 0 && positicket.EndingAmounts.Any() && receiptInfo.CashcountEntry == CashcountEntryEnum.Detailed)
			{
				printLines.Add(PrintLineText.CreateLeft(receiptInfo.Translate("CashSpecification") ?? "", 22, FontType.Bold));

				var list = positicket.EndingAmounts.Select(ea => new CurrencySpecification()
				{
					IsoCode = ea.IsoCode,
					Description = ea.Description,
					Amount = ea.Amount,
					CurrencyAmount = ea.CurrencyAmount,
				}).ToList();

				printLines.AddRange(new CashcountSpecificationPrint(GlobalConstants.CurrencyShortName, list, positicket.PrimarySpecification).GetPrintLines(receiptInfo));
			}
			return printLines;
		}

	    /// <summary>
	    /// The exclusive amount is Amount minus VatAmount. For VatPerc 21, Amount 121 and VatAmount
	    /// 21, the line reads "21.00%", "100.00", "21.00", "121.00".
	    /// </summary>
	    private static PrintLineText CreateVatOverviewLine(PosTicketBalanceReportVat posTicketTaxInfo, string format)
	    {
		    return new PrintLineText
		    {
			    Center = new PrintObject
			    {
				    Text = string.Format(format,
					    posTicketTaxInfo.VatPerc.ToString("0.00") + "%",
					    (posTicketTaxInfo.Amount - posTicketTaxInfo.VatAmount).ToString("0.00"),
					    posTicketTaxInfo.VatAmount.ToString("0.00"),
					    posTicketTaxInfo.Amount.ToString("0.00")
				    )
			    }
		    };
		}
	}
}
