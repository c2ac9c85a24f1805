using SQLite;

namespace Lantetec.Domain.Data
{
    public class Currency
    {
        [PrimaryKey]
        public int CurrencyId { get; set; }

        public string IsoCode { get; set; }

        public string Symbol { get; set; }

        public string Description { get; set; }

        public decimal ExchangeRate { get; set; }

        public bool IsDefault { get; set; }

        public bool IsActive { get; set; } = true;

        public decimal RoundUnit { get; set; }

        /// <summary>
        /// The banknotes of the currency, as the back office sends them (comma separated).
        /// </summary>
        public string Banknotes { get; set; }
    }
}
