/*
 * Holds one customer's identity, contact, address and billing settings as a bindable object. Each
 * property setter compares the new value with the stored one and returns early when they match.
 * Only a real change stores the value and calls RaisePropertyChanged with that property's name, so
 * assigning the same value again produces no notification. Strings are compared ordinally and the
 * nullable ids, flags and enum with ==. Nothing validates or trims the values, so empty, null or
 * malformed text is stored as given.
 */
using System;
using Alvono.Base;
using Alvono.Base.SaleModel;

namespace Alvono.SaleModel
{
    public class Customer : BindableBase
    {
        /// <summary>
        /// Nullable, so a customer that has no id yet can hold null; the setter treats null as an
        /// ordinary value in its change check.
        /// </summary>
        public int? Id
        {
            get { return id; }
            set
            {
                // Reads through the Id getter and uses lifted nullable equality: null against null
                // counts as no change, while null to 5 or 5 to null both store the value and
                // notify.
                if (Id == value)
                    return;
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string Number
        {
            get { return number; }
            set
            {
                // Ordinal comparison is case-sensitive and culture-free, so changing "smith" to
                // "Smith" notifies. Null and an empty string also count as different, so replacing
                // the initial null with "" notifies once.
                if (string.Equals(number, value, StringComparison.Ordinal))
                    return;
                number = value;
                RaisePropertyChanged("Number");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string BusinessId
        {
            get { return businessId; }
            set
            {
                if (string.Equals(businessId, value, StringComparison.Ordinal))
                    return;
                businessId = value;
                RaisePropertyChanged("BusinessId");
            }
        }

        public string TaxId
        {
            get { return taxId; }
            set
            {
                if (string.Equals(taxId, value, StringComparison.Ordinal))
                    return;
                taxId = value;
                RaisePropertyChanged("TaxId");
            }
        }

        public string VatRegistrationNumber
        {
            get { return vatRegistrationNumber; }
            set
            {
                if (string.Equals(vatRegistrationNumber, value, StringComparison.Ordinal))
                    return;
                vatRegistrationNumber = value;
                RaisePropertyChanged("VatRegistrationNumber");
            }
        }

        public string Website
        {
            get { return website; }
            set
            {
                if (string.Equals(website, value, StringComparison.Ordinal))
                    return;
                website = value;
                RaisePropertyChanged("Website");
            }
        }

        /// <summary>
        /// Email and SendAsEmail are stored independently; setting SendAsEmail to true neither
        /// requires nor checks an Email value.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal))
                    return;
                email = value;
                RaisePropertyChanged("Email");
            }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                if (string.Equals(phone, value, StringComparison.Ordinal))
                    return;
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        public bool SendAsEmail
        {
            get { return sendAsEmail; }
            set
            {
                // Only a flip between true and false notifies; the flag starts false because its
                // field has no initializer.
                if (sendAsEmail == value)
                    return;
                sendAsEmail = value;
                RaisePropertyChanged("SendAsEmail");
            }
        }

        public int? PriceLineId
        {
            get { return priceLineId; }
            set
            {
                // Same nullable comparison as Id: clearing a set price line to null is a change
                // and notifies.
                if (PriceLineId == value)
                    return;
                priceLineId = value;
                RaisePropertyChanged("PriceLineId");
            }
        }

        public bool AllowPaymentOnAccount
        {
            get { return allowPaymentOnAccount; }
            set
            {
                if (allowPaymentOnAccount == value)
                    return;
                allowPaymentOnAccount = value;
                RaisePropertyChanged("AllowPaymentOnAccount");
            }
        }

        /// <summary>
        /// Address parts are separate free-text fields; nothing here combines them or checks them
        /// against each other.
        /// </summary>
        public string Streetname
        {
            get { return streetname; }
            set
            {
                if (string.Equals(streetname, value, StringComparison.Ordinal))
                    return;
                streetname = value;
                RaisePropertyChanged("Streetname");
            }
        }

        public string HouseNumber
        {
            get { return houseNumber; }
            set
            {
                if (string.Equals(houseNumber, value, StringComparison.Ordinal))
                    return;
                houseNumber = value;
                RaisePropertyChanged("HouseNumber");
            }
        }

        public string ZipCode
        {
            get { return zipCode; }
            set
            {
                if (string.Equals(zipCode, value, StringComparison.Ordinal))
                    return;
                zipCode = value;
                RaisePropertyChanged("ZipCode");
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (string.Equals(city, value, StringComparison.Ordinal))
                    return;
                city = value;
                RaisePropertyChanged("City");
            }
        }

        public string Country
        {
            get { return country; }
            set
            {
                if (string.Equals(country, value, StringComparison.Ordinal))
                    return;
                country = value;
                RaisePropertyChanged("Country");
            }
        }

        public string Remark
        {
            get { return remark; }
            set
            {
                if (string.Equals(remark, value, StringComparison.Ordinal))
                    return;
                remark = value;
                RaisePropertyChanged("Remark");
            }
        }

        public string ContactPerson
        {
            get { return contactPerson; }
            set
            {
                if (string.Equals(contactPerson, value, StringComparison.Ordinal))
                    return;
                contactPerson = value;
                RaisePropertyChanged("ContactPerson");
            }
        }

        public CustomerAccountType AccountType
        {
            get { return accounttype; }
            set
            {
                // Enum values compare by value, so assigning the account type already held is
                // ignored.
                if (accounttype == value)
                    return;
                accounttype = value;
                RaisePropertyChanged("AccountType");
            }
        }

        public string Source
        {
            get { return source; }
            set
            {
                if (string.Equals(source, value, StringComparison.Ordinal))
                    return;
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// Returns Name as stored, so a customer whose Name was never set yields null rather than
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// No field has an initializer: the strings and nullable ids start null, the bool flags
        /// false, and accounttype at its enum's zero value.
        /// </summary>
        private int? id;
        private string number;
        private string name;
        private string businessId;
        private string taxId;
        private string vatRegistrationNumber;
        private string website;
        private string email;
        private string phone;
        private bool sendAsEmail;
        private int? priceLineId;
        private bool allowPaymentOnAccount;
        private string streetname;
        private string houseNumber;
        private string zipCode;
        private string city;
        private string country;
        private string remark;
        private string contactPerson;
        private CustomerAccountType accounttype;
        private string source;
    }
}
