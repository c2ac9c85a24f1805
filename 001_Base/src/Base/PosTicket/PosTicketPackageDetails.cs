/*
 * Describes a package item on a ticket: ids, description, price, PLU, an optional date and
 * departing text.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using Alvono.Base.PosTicket.Base;
using System;
using Alvono.Base.Base.Utils.ReceiptObjects;

namespace Alvono.Base.PosTicket
{
    public class PosTicketPackageDetails
    {
        public int PackageId { get; set; }

        public int PackageItemId { get; set; }

        /// <summary>
        /// Each new instance gets a random 32-character hex id, a GUID without dashes; a value read
        /// from JSON replaces it.
        /// </summary>
        public string PackageUniqueId { get; set; } = Guid.NewGuid().ToString().Replace("-", "");

        public string PackageDescription { get; set; }

        public decimal PackagePrice { get; set; }

        public string PackagePLU { get; set; }

        public DateTime? Date { get; set; }

        public string DepartingText { get; set; }
    }
}
