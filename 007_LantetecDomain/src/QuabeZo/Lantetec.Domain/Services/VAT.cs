/*
 * Holds a VAT rate, an amount and an optional base, and writes rate and amount as a
 * semicolon-separated pair.
 */
namespace Lantetec.Domain.Services
{
    public class VAT
    {
        private VAT() { }

        public VAT(double vatRate, double vatAmount)
        {
            VatRate = vatRate;
            VatAmount = vatAmount;
        }
        public VAT(double vatRate, double vatAmount, double vatBase)
        {
            VatRate = vatRate;
            VatAmount = vatAmount;
            VatBase = vatBase;
        }

        public double VatRate { get; set; }
        public double VatAmount { get; set; }
        public double VatBase { get; set; }

        /// <summary>
        /// Rate 25 and amount 12.5 give "25,00;12,50" under a culture that uses a dot; VatBase is
        /// left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0};{1}",
                VatRate.ToString("F2").Replace(".", ","),
                VatAmount.ToString("F2").Replace(".", ","));

        }
    }
}
