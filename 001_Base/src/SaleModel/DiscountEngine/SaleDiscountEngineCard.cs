/*
 * Holds a loyalty card's state for the discount engine: barcode, point balances, activation times,
 * schema, points name and provider. It also tells by barcode prefix whether a card is a Lantetec
 * card.
 */
using Alvono.Base.Base.Enums;
using System;

namespace Alvono.SaleModel.DiscountEngine
{
    public class SaleDiscountEngineCard
    {
        public const string LANTETEC_CARD = "11";

        public string Barcode { get; set; }

        public decimal Points { get; set; }

        public decimal EarnedPoints { get; set; }

        public DateTime? Activated { get; set; }

        public DateTime? Deactivated { get; set; }

        public long CardId { get; set; }

        public long SchemaId { get; set; }

        public string SchemaName { get; set; }

        public string PointsName { get; set; }

        public bool IsLantetecLoyaltyCard
        {
            get { return IsLantetecBarcode(Barcode); }
        }

        public LoyaltyCardProviderTypeEnum CardProvider { get; set; }

        /// <summary>
        /// Returns false for null. Otherwise it returns true only when the barcode begins with
        /// "11", so "1100452" is true and "0110" is false.
        /// </summary>
        public static bool IsLantetecBarcode(string barcode)
        {
            if (barcode == null)
            {
                return false;
            }

            return barcode.StartsWith(LANTETEC_CARD);
        }
    }
}
