/*
 * Computes the VAT contained in VAT-inclusive prices.
 */
using Alvono.SaleModel;
using System;
using System.Linq;

namespace Alvono.SaleEngine.Services
{
    public static class TaxCalculationService
    {
        /// <summary>
        /// Example: 12.10 at 21% gives 12.10 − 10.00 = 2.10, rounded to cents with midpoints
        /// rounded away from zero.
        /// </summary>
        public static decimal GetUnitVat(decimal price, decimal vatRate)
        {
            return Math.Round(price - (price / (1 + (vatRate / 100))), 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Each detail's discount lowers the price by its absolute value, and refunded or returned
        /// lines give negative VAT.
        /// </summary>
        public static decimal GetVatAmount(SaleLine saleLine)
        {
            var result = saleLine.SaleLineDetails.Sum(d => GetUnitVat(saleLine.Price - Math.Abs(d.Discount), saleLine.VatPerc));
            if (saleLine.Refunded || saleLine.Returned)
                result = -result;
            return result;
        }
    }
}
