using System;

namespace Lantetec.Domain.Ticketing
{
    /// <summary>
    /// Reseller record as returned by the reseller search call. MapReseller turns it into
    /// ResellerInfo and derives the offline and prepayment flags from TypeId.
    /// </summary>
    public class ResellerSO
    {
        /// <summary>
        /// Id van het bedrijf
        /// </summary>
        public int AdministrationId { get; set; }

        /// <summary>
        /// Id van deze reseller
        /// </summary>
        public int ResellerId { get; set; }

        /// <summary>
        /// Naam van de reseller
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Nummer van de reseller
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Type id van de reseller (Een verwijzing naar ENUM: ResellerTypes)
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// Reseller code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Administratie code
        /// </summary>
        public string AdministrationCode { get; set; }
    }
}
