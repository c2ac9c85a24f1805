/*
 * Carries one back-office customer as plain settable properties with no logic, so a serializer can
 * fill it directly; nearly every field is a string taken as given, with no format check on email,
 * phone, zip code or tax ids.
 */
namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// A customer as the back office sends it (customer search, loyalty card info).
    /// </summary>
    public class CustomerDto
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string ContactPerson { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Website { get; set; }
        public string BusinessId { get; set; }
        public string TaxId { get; set; }
        public string VatRegistrationNumber { get; set; }
        public string Streetname { get; set; }
        public string HouseNumber { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Nullable, so a customer can come without a price line; AllowedPayByInvoice below stays
        /// false unless the sender sets it.
        /// </summary>
        public int? PriceLineId { get; set; }
        public bool AllowedPayByInvoice { get; set; }
    }
}
