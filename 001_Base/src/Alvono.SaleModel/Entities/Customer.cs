/*
 * Plain customer record for the sale model: identity, tax and registration numbers, contact
 * details, address and billing preferences. Every setter goes through the inherited SetProperty
 * helper instead of writing the field directly, so any change handling the base class provides
 * covers each property alike.
 */
namespace Alvono.SaleModel
{
	using Alvono.Base;


	public class Customer : BindableBase
	{
		/// <summary>
		/// Nullable, so a customer that has not yet been given an identifier can be told apart from
		/// one with Id 0.
		/// </summary>
		private int? id;
		public int? Id { get => id; set => this.SetProperty(ref id, value); }

		private string number;
		public string Number { get => number; set => this.SetProperty(ref number, value); }

		private string name;
		public string Name { get => name; set => this.SetProperty(ref name, value); }

		private string businessId;
		public string BusinessId { get => businessId; set => this.SetProperty(ref businessId, value); }

		private string taxId;
		public string TaxId { get => taxId; set => this.SetProperty(ref taxId, value); }

		private string vatRegistrationNumber;
		public string VatRegistrationNumber { get => vatRegistrationNumber; set => this.SetProperty(ref vatRegistrationNumber, value); }

		private string website;
		public string Website { get => website; set => this.SetProperty(ref website, value); }

		private string email;
		public string Email { get => email; set => this.SetProperty(ref email, value); }

		private string phone;
		public string Phone { get => phone; set => this.SetProperty(ref phone, value); }

		private bool sendAsEmail;
		public bool SendAsEmail { get => sendAsEmail; set => this.SetProperty(ref sendAsEmail, value); }

		/// <summary>
		/// Null means no price line is linked to this customer.
		/// </summary>
		private int? priceLineId;
		public int? PriceLineId { get => priceLineId; set => this.SetProperty(ref priceLineId, value); }

		private bool allowPaymentOnAccount;
		public bool AllowPaymentOnAccount { get => allowPaymentOnAccount; set => this.SetProperty(ref allowPaymentOnAccount, value); }

		private string streetname;
		public string Streetname { get => streetname; set => this.SetProperty(ref streetname, value); }

		private string houseNumber;
		public string HouseNumber { get => houseNumber; set => this.SetProperty(ref houseNumber, value); }

		private string zipCode;
		public string ZipCode { get => zipCode; set => this.SetProperty(ref zipCode, value); }

		private string city;
		public string City { get => city; set => this.SetProperty(ref city, value); }

		private string country;
		public string Country { get => country; set => this.SetProperty(ref country, value); }

		private string remark;
		public string Remark { get => remark; set => this.SetProperty(ref remark, value); }

		private string contactPerson;
		public string ContactPerson { get => contactPerson; set => this.SetProperty(ref contactPerson, value); }

		/// <summary>
		/// Returns Name as it stands, so a customer with no name gives null rather than an empty
		/// string.
		/// </summary>
		public override string ToString() => Name;
	}
}
