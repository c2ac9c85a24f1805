using System.Globalization;
using Alvono.Base;

namespace Lantetec.Domain.Models
{
    /// <summary>A counted line in a quantity dialog: a bank note, a currency, an order line or a meal option.</summary>
    public class QuantityItem : BindableBase
    {
        private decimal _quantity;

        public int QuantityId { get; set; }
        public string Name { get; set; }
        public object Object { get; set; }

        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        /// <summary>The value of one unit, read from the name (a bank note "50" or "0,20").</summary>
        public decimal UnitValue => decimal.TryParse(Name, NumberStyles.Number, CultureInfo.CurrentCulture, out var value) ? value : 0;
    }
}
