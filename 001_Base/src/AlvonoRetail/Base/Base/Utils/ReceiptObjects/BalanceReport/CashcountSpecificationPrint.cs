/*
 * Prints a cash count in two parts: denomination lines such as "3 x 20.00 = 60.00", then one line
 * per currency total, with the primary currency first and a translated grand total last. The
 * constructor stores the inputs, and GetPrintLines builds all lines on each call. GetPrintLines
 * replaces _totals with a sorted copy, so the list stays reordered after the first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;

using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.BalanceReport
{
	public class CashcountSpecificationPrint : ReceiptObject
	{ 
		 private readonly string _primaryIsoCode;
		 private List<CurrencySpecification> _totals;
		 private readonly List<PrimarySpecification> _primarySpecifications;
	 
		 public CashcountSpecificationPrint(string primaryIsoCode, List<CurrencySpecification> totals, List<PrimarySpecification> primarySpecifications)
		 {
			 _primaryIsoCode = primaryIsoCode;
			 _totals = totals;
			 _primarySpecifications = primarySpecifications;
		 }

		 public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
		 {
			 var lines = new List<PrintLineBase>();

			 if (_primarySpecifications.Any())
			 {
				 // Widths are taken over all specifications, including ones with zero quantity
				 // that are skipped below, so every printed line lines up; for quantities 3 and 12
				 // the width is 2 and the quantity is padded to 3.
				 var specQtyMaxLength = _primarySpecifications.Max(s => Math.Abs(s.Qty)).ToString().Length;
				 var specUnitMaxLength = _primarySpecifications.Max(s => Math.Abs(s.Unit)).ToString("n2").Length;
				 var specAmountMaxLength = _primarySpecifications.Max(s => Math.Abs(s.Qty * s.Unit)).ToString("n2").Length;
				 
				 _primarySpecifications.Where(ps => ps.Qty != 0).ForEach(ps => 
				 lines.Add(PrintLineText.CreateLeft((Math.Abs(ps.Qty).ToString().PadLeft(specQtyMaxLength + 1)) + " x " + (Math.Abs(ps.Unit).ToString("n2").PadLeft(specUnitMaxLength)) + " = " + (Math.Abs(ps.Qty * ps.Unit).ToString("n2").PadLeft(specAmountMaxLength)))));
			 }

			 // The widest absolute Amount sets the pad width; an empty list falls back to 0, which
			 // gives "0.00" and a width of 4.
			 var maxAmountLength = Math.Abs(_totals.OrderByDescending(t => Math.Abs(t.Amount)).FirstOrDefault()?.Amount ?? 0).ToString("n2").Length;

			 // Ordering by the bool descending puts true first, so the primary currency leads and
			 // the rest follow alphabetically by ISO code.
			 _totals = _totals.OrderByDescending(t => t.IsoCode == _primaryIsoCode).ThenBy(t => t.IsoCode).ToList();

			 foreach (var line in _totals)
			 {
				 if (line.Amount > 0)
				 {
					 if (line.IsoCode == _primaryIsoCode)
					 {
						 lines.Add(PrintLineText.FormatTwoColumns(line.IsoCode, Math.Abs(line.Amount).ToString("n2").PadLeft(maxAmountLength)));
					 }
					 else
					 {
						 lines.Add(
							 PrintLineText.FormatTwoColumns(line.IsoCode,
								 $"{Math.Abs(line.CurrencyAmount):n2} = {Math.Abs(line.Amount).ToString("n2").PadLeft(maxAmountLength)}"));
					 }
				 }
			 }

			 // The total adds absolute amounts of every entry, including ones not printed above
			 // because their amount is not positive.
			 lines.Add(PrintLineText.FormatTwoColumns(receiptInfo.Translate("Total"), _totals.Sum(t => Math.Abs(t.Amount)).ToString("n2")));
			 return lines;
		 }

	}
}
