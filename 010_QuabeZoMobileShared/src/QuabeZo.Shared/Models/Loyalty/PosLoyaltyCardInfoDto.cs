/*
 * Holds a card's ids, barcode, decimal points, schema id, two dates and customer details.
 */
using System;

namespace QuabeZo.Shared.Models.Loyalty
{
    public class PosLoyaltyCardInfoDto
    {
        public long CardId { get; set; }
        public string Barcode { get; set; }
        public decimal Points { get; set; }
        public long SchemaId { get; set; }
        /// <summary>
        /// Both dates are nullable, so either may hold null instead of a date.
        /// </summary>
        public DateTime? Activated { get; set; }
        public DateTime? Deactivated { get; set; }
        public CustomerDto CustomerDto { get; set; }
    }
}
