/*
 * Keeps the manual discounts of a sale in one list. Add replaces instead of duplicating: a new
 * ticket discount removes any earlier one, and a new line discount removes the one with the same
 * SaleLineIndex. Only Collection is serialized, because of OptIn, and each item is written with
 * its type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Alvono.SaleModel.DiscountEngine
{
    /// <summary>
    /// The manual discounts of a sale: at most one per sale line (SaleManualDiscount) and one on the ticket
    /// (SaleTicketDiscount). The discount engine applies them with the promotions.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ManualDiscountCollection : IEnumerable<SalePromotion>
    {
        /// <summary>
        /// Storing type names lets items come back as SaleTicketDiscount or SaleManualDiscount,
        /// which Add, HasTicketDiscount and RemoveOf test for.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<SalePromotion> Collection { get; set; } = new List<SalePromotion>();

        public bool HasTicketDiscount => Collection.OfType<SaleTicketDiscount>().Any();

        /// <summary>
        /// Example: adding a line discount for index 2 when one exists for index 2 replaces it; any
        /// other SalePromotion type is simply appended.
        /// </summary>
        public void Add(SalePromotion discount)
        {
            if (discount is SaleTicketDiscount)
                Collection.RemoveAll(d => d is SaleTicketDiscount);
            else if (discount is SaleManualDiscount lineDiscount)
                Collection.RemoveAll(d => d is SaleManualDiscount m && m.SaleLineIndex == lineDiscount.SaleLineIndex);
            Collection.Add(discount);
        }

        public SaleTicketDiscount GetTicketDiscount() => Collection.OfType<SaleTicketDiscount>().FirstOrDefault();

        public IList<SalePromotion> GetAll() => Collection.ToList();

        /// <summary>
        /// Matches by SaleLineIndex, not by instance, so it removes the discount of whichever
        /// current or former line had that index.
        /// </summary>
        public void RemoveOf(SaleLine saleLine)
        {
            Collection.RemoveAll(d => d is SaleManualDiscount m && m.SaleLineIndex == saleLine.SaleLineIndex);
        }

        public IEnumerator<SalePromotion> GetEnumerator() => Collection.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
