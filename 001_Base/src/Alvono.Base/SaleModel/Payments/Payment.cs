/*
 * Records one payment made on a sale: the amount, the PaymentType used, card-terminal receipt
 * lines and flags, card details, loyalty and customer references, and success, error and reversal
 * state. Every property follows the same pattern: compare the new value with the stored one,
 * return early on a match, and otherwise store it and call RaisePropertyChanged with the
 * property's name. A new Payment starts with a freshly generated Guid, IsSuccess true and an empty
 * Remark; every other field starts at its type's default. EftPrintLines carries Json.NET type-name
 * handling so that its derived print-line items keep their own types when serialized.
 */
using Alvono.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PrintObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Alvono.SaleModel
{
    public class Payment : Bindable
    {
        public decimal Amount
        {
            get { return _amount; }
            set
            {
                // decimal.Equals compares numeric value and ignores scale. Setting 10.00m over a
                // stored 10.0m is therefore treated as no change: nothing notifies, and the stored
                // value keeps its old scale of one decimal place.
                if (decimal.Equals(_amount, value))
                    return;
                _amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Kept apart from Amount; nothing in this class converts between the two, so callers set
        /// each one themselves.
        /// </summary>
        public decimal CurrencyAmount
        {
            get { return _currencyAmount; }
            set
            {
                if (decimal.Equals(_currencyAmount, value))
                    return;
                _currencyAmount = value;
                RaisePropertyChanged("CurrencyAmount");
            }
        }

        public PaymentType PaymentType
        {
            get { return _paymentType; }
            set
            {
                // PaymentType does not override Equals, so this is a reference check. A different
                // instance with the same Id, such as one from a second GetPaymentTypes call,
                // counts as a change and notifies.
                if (object.Equals(_paymentType, value))
                    return;
                _paymentType = value;
                RaisePropertyChanged("PaymentType");
            }
        }

        /// <summary>
        /// Defaults to true through its field initializer, so a payment counts as successful until
        /// something sets it false, and assigning true to a new payment notifies nothing.
        /// </summary>
        public bool IsSuccess
        {
            get { return _isSuccess; }
            set
            {
                if (_isSuccess == value)
                    return;
                _isSuccess = value;
                RaisePropertyChanged("IsSuccess");
            }
        }

        public string Remark
        {
            get { return _remark; }
            set
            {
                // Starts as an empty string, not null, so assigning null to a fresh payment is an
                // ordinal mismatch and notifies.
                if (string.Equals(_remark, value, StringComparison.Ordinal))
                    return;
                _remark = value;
                RaisePropertyChanged("Remark");
            }
        }

        /// <summary>
        /// ItemTypeNameHandling.Auto makes Json.NET write a type name for each item whose runtime
        /// type differs from PrintLineBase and use it when reading back, so subclasses placed in
        /// this list return as those subclasses.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<PrintLineBase> EftPrintLines
        {
            get { return _eftPrintLines; }
            set
            {
                // Compares list references. Replacing the list with another one holding identical
                // lines notifies, while adding or removing lines in the existing list notifies
                // nothing.
                if (object.Equals(EftPrintLines, value))
                    return;
                _eftPrintLines = value;
                RaisePropertyChanged("EftPrintLines");
            }
        }

        /// <summary>
        /// Unlike EftPrintLines, this list has no per-item type-name attribute, so how derived
        /// items are written depends on the serializer settings in use.
        /// </summary>
        public List<PrintLineBase> MerchantReceiptPrintLines
        {
            get { return _merchantReceiptPrintLines; }
            set
            {
                if (object.Equals(MerchantReceiptPrintLines, value))
                    return;
                _merchantReceiptPrintLines = value;
                RaisePropertyChanged("MerchantReceiptPrintLines");
            }
        }

        /// <summary>
        /// The three EFT requirement flags are independent booleans; none is set or cleared when
        /// another changes.
        /// </summary>
        public bool EftSignatureRequired
        {
            get { return _eftSignatureRequired; }
            set
            {
                if (_eftSignatureRequired == value)
                    return;
                _eftSignatureRequired = value;
                RaisePropertyChanged("EftSignatureRequired");
            }
        }

        public bool EftMerchantSignatureRequired
        {
            get { return _eftMerchantSignatureRequired; }
            set
            {
                if (_eftMerchantSignatureRequired == value)
                    return;
                _eftMerchantSignatureRequired = value;
                RaisePropertyChanged("EftMerchantSignatureRequired");
            }
        }

        public bool EftIdentificationRequired
        {
            get { return _eftIdentificationRequired; }
            set
            {
                if (_eftIdentificationRequired == value)
                    return;
                _eftIdentificationRequired = value;
                RaisePropertyChanged("EftIdentificationRequired");
            }
        }

        public string EftTransactionIdentifier
        {
            get { return _eftTransactionIdentifier; }
            set
            {
                if (string.Equals(_eftTransactionIdentifier, value, StringComparison.Ordinal))
                    return;
                _eftTransactionIdentifier = value;
                RaisePropertyChanged("EftTransactionIdentifier");
            }
        }

        public string EftAdditionalInfo
        {
            get { return _eftAdditionalInfo; }
            set
            {
                if (string.Equals(_eftAdditionalInfo, value, StringComparison.Ordinal))
                    return;
                _eftAdditionalInfo = value;
                RaisePropertyChanged("EftAdditionalInfo");
            }
        }

        public string CardName
        {
            get { return _cardName; }
            set
            {
                if (string.Equals(_cardName, value, StringComparison.Ordinal))
                    return;
                _cardName = value;
                RaisePropertyChanged("CardName");
            }
        }

        public string CardBrand
        {
            get { return _cardBrand; }
            set
            {
                if (string.Equals(_cardBrand, value, StringComparison.Ordinal))
                    return;
                _cardBrand = value;
                RaisePropertyChanged("CardBrand");
            }
        }

        public string CardNumber
        {
            get { return _cardNumber; }
            set
            {
                if (string.Equals(_cardNumber, value, StringComparison.Ordinal))
                    return;
                _cardNumber = value;
                RaisePropertyChanged("CardNumber");
            }
        }

        public string CardExpiry
        {
            get { return _cardExpiry; }
            set
            {
                if (string.Equals(_cardExpiry, value, StringComparison.Ordinal))
                    return;
                _cardExpiry = value;
                RaisePropertyChanged("CardExpiry");
            }
        }

        public string MappedCardName
        {
            get { return _mappedCardName; }
            set
            {
                if (string.Equals(_mappedCardName, value, StringComparison.Ordinal))
                    return;
                _mappedCardName = value;
                RaisePropertyChanged("MappedCardName");
            }
        }

        public string PaymentResultData
        {
            get { return _paymentResultData; }
            set
            {
                if (string.Equals(_paymentResultData, value, StringComparison.Ordinal))
                    return;
                _paymentResultData = value;
                RaisePropertyChanged("PaymentResultData");
            }
        }

        /// <summary>
        /// A nullable int stored apart from PaymentType.EftProviderType; nothing here relates the
        /// two.
        /// </summary>
        public int? ProviderType
        {
            get { return _providerType; }
            set
            {
                if (ProviderType == value)
                    return;
                _providerType = value;
                RaisePropertyChanged("ProviderType");
            }
        }

        public string TerminalId
        {
            get { return _terminalId; }
            set
            {
                if (string.Equals(_terminalId, value, StringComparison.Ordinal))
                    return;
                _terminalId = value;
                RaisePropertyChanged("TerminalId");
            }
        }

        public Guid Guid
        {
            get { return _guid; }
            set
            {
                // Guid equality compares the whole identifier, so only a different value notifies.
                // The field holds a new Guid from construction, so it is not Guid.Empty unless
                // that is assigned.
                if (_guid == value)
                    return;
                _guid = value;
                RaisePropertyChanged("Guid");
            }
        }

        public decimal? BurnedPoints
        {
            get { return _burnedPoints; }
            set
            {
                // Lifted decimal? equality: null to 0 counts as a change, while 5.0 to 5.00 does
                // not.
                if (BurnedPoints == value)
                    return;
                _burnedPoints = value;
                RaisePropertyChanged("BurnedPoints");
            }
        }

        public string LoyaltyCardBarcode
        {
            get { return _loyaltyCardBarcode; }
            set
            {
                if (string.Equals(_loyaltyCardBarcode, value, StringComparison.Ordinal))
                    return;
                _loyaltyCardBarcode = value;
                RaisePropertyChanged("LoyaltyCardBarcode");
            }
        }

        /// <summary>
        /// CustomerId and the Customer text are stored separately and not kept in step by this
        /// class; setting one leaves the other as it was.
        /// </summary>
        public int? CustomerId
        {
            get { return _customerId; }
            set
            {
                if (CustomerId == value)
                    return;
                _customerId = value;
                RaisePropertyChanged("CustomerId");
            }
        }

        public string Customer
        {
            get { return _customer; }
            set
            {
                if (string.Equals(_customer, value, StringComparison.Ordinal))
                    return;
                _customer = value;
                RaisePropertyChanged("Customer");
            }
        }

        public long? SchemaId
        {
            get { return _schemaId; }
            set
            {
                if (SchemaId == value)
                    return;
                _schemaId = value;
                RaisePropertyChanged("SchemaId");
            }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                // Setting Error does not touch IsSuccess; the two are assigned independently.
                if (string.Equals(_error, value, StringComparison.Ordinal))
                    return;
                _error = value;
                RaisePropertyChanged("Error");
            }
        }

        /// <summary>
        /// Reversed and IsReversal are separate flags with no link between them here; setting one
        /// never changes the other.
        /// </summary>
        public bool Reversed
        {
            get { return _reversed; }
            set
            {
                if (_reversed == value)
                    return;
                _reversed = value;
                RaisePropertyChanged("Reversed");
            }
        }

        public bool IsReversal
        {
            get { return _isReversal; }
            set
            {
                if (_isReversal == value)
                    return;
                _isReversal = value;
                RaisePropertyChanged("IsReversal");
            }
        }

        private decimal _amount;
        private decimal _currencyAmount;
        private PaymentType _paymentType;
        private List<PrintLineBase> _eftPrintLines;
        private List<PrintLineBase> _merchantReceiptPrintLines;
        private bool _eftSignatureRequired;
        private bool _eftMerchantSignatureRequired;
        private bool _eftIdentificationRequired;
        private string _eftTransactionIdentifier;
        private string _eftAdditionalInfo;
        private string _cardName;
        private string _cardBrand;
        private string _cardNumber;
        private string _cardExpiry;
        private string _mappedCardName;
        private string _paymentResultData;
        private int? _providerType;
        private string _terminalId;
        /// <summary>
        /// Generated at construction, so each Payment has its own identifier before any setter
        /// runs; a value assigned later through Guid replaces it.
        /// </summary>
        private Guid _guid = Guid.NewGuid();
        private decimal? _burnedPoints;
        private string _loyaltyCardBarcode;
        private int? _customerId;
        private string _customer;
        private long? _schemaId;
        private string _error;

        private bool _isSuccess = true;
        private string _remark = string.Empty;
        private bool _reversed;
        private bool _isReversal;
    }
}
