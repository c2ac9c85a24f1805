/*
 * Per-currency cash rows and primary specification lines for one cash count. The totals sum
 * AmountPos for expected and Amount for counted across all rows.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.PosTicket;

namespace Lantetec.Domain.Services
{
    internal class CashcountTotal
    {
        public List<CurrencyCashcount> CashTotals { get; private set; } = new List<CurrencyCashcount>();
        public List<PrimarySpecification> PrimarySpecification { get; private set; } = new List<PrimarySpecification>();

        public decimal TotalExpectedAmount => CashTotals.Sum(t => t.AmountPos);
        public decimal TotalCountedAmount => CashTotals.Sum(t => t.Amount);
    }
}
