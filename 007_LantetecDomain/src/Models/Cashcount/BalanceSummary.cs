/*
 * Holds a cash balance as per-currency totals plus a count of whole and hundredth units.
 * InitFromPrimary rebuilds both lists from one amount, MakeNegative flips their signs in place,
 * and Total sums the currency rows.
 */
using Alvono.Base.PosTicket;
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.Models.Cashcount
{
    public class BalanceSummary
    {
        public List<CurrencySpecification> CashTotals { get; private set; } = new List<CurrencySpecification>();
        public List<PrimarySpecification> PrimarySpecification { get; private set; } = new List<PrimarySpecification>();

        public decimal Total => CashTotals.Sum(t => t.Amount);
        public string  SummaryText { get; set; }

        /// <summary>
        /// Replaces any earlier content, so calling it twice still leaves one currency row and two
        /// unit rows. For 12.34 it stores 12 units of 1 and 34 units of 0.01, and any digits past
        /// hundredths are dropped by the int casts.
        /// </summary>
        public void InitFromPrimary(decimal amount)
        {
            CashTotals.Clear();
            PrimarySpecification.Clear();
            CashTotals.Add(new CurrencySpecification()
            {
                IsoCode = Alvono.Base.Common.Enums.GlobalConstants.CurrencyShortName,
                Description = Alvono.Base.Common.Enums.GlobalConstants.CurrencyShortName,
                Amount = amount,
                CurrencyAmount = amount
            });

            PrimarySpecification.Add(new PrimarySpecification()
            {
                Unit = 1m,
                Qty = (int)amount
            });

            PrimarySpecification.Add(new PrimarySpecification()
            {
                Unit = 0.01m,
                Qty = (int)((amount - (int)amount)/0.01m)
            });
        }

        public void MakeNegative()
        {
            PrimarySpecification.ForEach(ps =>
            {
                ps.Qty = -ps.Qty;
            });
            CashTotals.ForEach(cs =>
            {
                cs.Amount = -cs.Amount;
                cs.CurrencyAmount = -cs.CurrencyAmount;
            });
        }

    }
}
