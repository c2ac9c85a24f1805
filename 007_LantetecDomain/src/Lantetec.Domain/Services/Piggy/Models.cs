/*
 * Plain data models for a loyalty API, filled by Newtonsoft.Json from its JSON responses.
 * JsonProperty attributes map snake_case keys, and the remaining properties rely on Newtonsoft's
 * case-insensitive name matching. ApiResult carries either a deserialized model or a PiggyError,
 * and callers branch on IsSuccess before reading Result. Contact lookups nest as Contact → Data →
 * CurrentValues and CreditBalance, and reward handlers read the balance and e-mail from there.
 * PiggyError turns a numeric error code into a known message, falling back to the message the API
 * sent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.Services.Piggy
{
    /// <summary>
    /// Each constructor fills exactly one side, so the unused property keeps its default (null or
    /// default(T)).
    /// </summary>
    public class ApiResult<T>
    {
        public ApiResult(PiggyError errorMessage)
        {
            Error = errorMessage;
        }
        public ApiResult(T result)
        {
            Result = result;
        }


        public PiggyError Error { get; }

        /// <summary>
        /// Success is decided only by Error being null; Result is never inspected.
        /// </summary>
        public bool IsSuccess => Error == null;

        public T Result { get; }
    }
    public class AttributeProperties
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// snake_case keys need explicit mapping, while single-word keys such as "name" bind
        /// through Newtonsoft's case-insensitive matching.
        /// </summary>
        [JsonProperty("field_type")]
        public string FieldType { get; set; }
        [JsonProperty("is_soft_read_only")]
        public bool IsSoftReadOnly { get; set; }
        [JsonProperty("is_hard_read_only")]
        public bool IsHardReadOnly { get; set; }
        [JsonProperty("is_piggy_defined")]
        public bool IsPiggyDefined { get; set; }
        public Option[] Options { get; set; }
    }

    public class Card
    {
        public int Id { get; set; }
        public string Hash { get; set; }
    }

    public class Contact
    {
        /// <summary>
        /// Data holds the contact's fields; Meta is left as an untyped object.
        /// </summary>
        public Data Data { get; set; }
        public object Meta { get; set; }
    }

    public class ContactAttribute
    {
        /// <summary>
        /// Held as object, so its runtime type depends on the JSON token that arrives for each
        /// attribute.
        /// </summary>
        public object Value { get; set; }
        public AttributeProperties Attribute { get; set; }
    }

    public class ContactIdentifier
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Only the contact's Uuid is carried here; callers use it to request the full contact.
        /// </summary>
        public IdentifierContact Contact { get; set; }
    }

    public class ContactIdentifierResponse
    {
        public ContactIdentifier Data { get; set; }
    }

    public class Contacts
    {
        /// <summary>
        /// One page of contacts; Meta gives the page position and totals.
        /// </summary>
        public List<ContactsData> Data { get; set; }
        public Meta Meta { get; set; }
    }

    public class ContactsData
    {
        [JsonProperty("current_values")]
        public CurrentValues CurrentValues { get; set; }
        public string Email { get; set; }
        public string Uuid { get; set; }
    }

    public class CreditBalance
    {
        public decimal Balance { get; set; }
    }

    public class CreditReceiption
    {
        [JsonProperty("contact_uuid")]
        public string ContactUuid { get; set; }
        [JsonProperty("contact_identifier_value")]
        public string ContactIdentifierValue { get; set; }
        [JsonProperty("unit_value")]
        public decimal UnitValue { get; set; }
        [JsonProperty("unit_name")]
        public string UnitName { get; set; }
        [JsonProperty("pos_transaction_id")]
        public decimal PosTransactionId { get; set; }
        public decimal Credits { get; set; }
    }

    public class CreditReceiptionResponse
    {
        public CreditReceiptionResponseData Data { get; set; }
    }

    public class CreditReceiptionResponseData
    {
        public string Type { get; set; }
        public string Uuid { get; set; }
        public int Credits { get; set; }
        [JsonProperty("contact_identifier")]
        public ContactIdentifier ContactIdentifier { get; set; }
        public Shop Shop { get; set; }
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("unit_value")]
        public decimal UnitValue { get; set; }
        public Unit Unit { get; set; }
    }

    public class CurrentValues
    {
        public string City { get; set; }
        public string Email { get; set; }
        public string Street { get; set; }
        public string Address { get; set; }
        public string Lastname { get; set; }
        public string Birthdate { get; set; }
        public string Firstname { get; set; }
        [JsonProperty("created_at")]
        public DateTime Createdat { get; set; }
        public string Postalcode { get; set; }
        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
        public string Housenumber { get; set; }
        public string Phonenumber { get; set; }
        public string Favoritebrand { get; set; }
    }

    /// <summary>
    /// CreditBalance and PrepaidBalance are null when the JSON omits them, which is why readers use
    /// `?.Balance ?? 0`.
    /// </summary>
    public class Data
    {
        public ContactAttribute[] Attributes { get; set; }
        public Subscription[] Subscriptions { get; set; }
        [JsonProperty("credit_balance")]
        public CreditBalance CreditBalance { get; set; }
        [JsonProperty("current_values")]
        public CurrentValues CurrentValues { get; set; }
        public string Email { get; set; }
        [JsonProperty("prepaid_balance")]
        public PrepaidBalance PrepaidBalance { get; set; }
        public string Uuid { get; set; }
    }
    public class IdentifierContact
    {
        public string Uuid { get; set; }
    }

    public class Media
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Paging info: Page of LastPage, with Limit items per page and Total items overall.
    /// </summary>
    public class Meta
    {
        public int Page { get; set; }
        public int Limit { get; set; }
        [JsonProperty("last_page")]
        public int LastPage { get; set; }
        public int Total { get; set; }
    }

    public class Option
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// The static tuples pair each known API error code with a display message; some messages carry
    /// two languages split by " | ".
    /// </summary>
    public class PiggyError
    {
        public static (int Code, string Message) AccountInactive = (7002, "Account inactive.");
        public static (int Code, string Message) LoyaltyProgramNotActive = (55018, "Loyalty Program not active");
        public static (int Code, string Message) ShopNotLinkedToALoyaltyProgram = (1102, "Shop not linked to a Loyalty Program.");
        public static (int Code, string Message) InvalidInput = (1003, "Invalid input.");
        public static (int Code, string Message) MemberNotFound = (55012, "Member not found.");
        public static (int Code, string Message) LoyaltyCardNotFound = (55007, "Loyalty card not found.");
        public static (int Code, string Message) CardNotRegistered = (1013, "Card not registered.");
        public static (int Code, string Message) MaximumAmountOfCreditsReached = (1015, "Max aantal credits bereikt | Maximum amount of credits reached.");
        public static (int Code, string Message) RewardNotFound = (6003, "Reward not found.");
        public static (int Code, string Message) TheCardIsAlreadyLinkedToAMember = (55016, "The card is already linked to a member.");
        public static (int Code, string Message) MemberAlreadyExists = (55017, "Member already exists.");
        public static (int Code, string Message) InsufficientCredits = (1017, "Onvoldoende punten | Insufficient credits.");
        public static (int Code, string Message) POSTransactionNotFound = (1027, "POS Transaction not found.");
        public static (int Code, string Message) ThePOSTransactionIsAlreadyLinkedToACreditReception = (6001, "The POS transaction is already linked to a credit reception.");
        public static (int Code, string Message) TheLinkedTemplateDoesNotContainTheRightReplacementVariable = (6007, "The linked template does not contain the right replacement variable.");
        public static (int Code, string Message) StagedCreditReceptionNotFound = (1041, "Staged Credit Reception not found.");
        public static (int Code, string Message) ShopNotFound = (1008, "Shop not found.");
        public static (int Code, string Message) CardIsNotActivated = (1010, "Kaart is niet geactiveerd. | Card is not activated.");

        /// <summary>
        /// A per-instance copy of the known codes, built in the constructor that Newtonsoft also
        /// calls while deserializing, so deserialized errors can be looked up too.
        /// </summary>
        private List<(int Code, string Message)> _allErrors;
        public PiggyError()
        {
            _allErrors = new List<(int Code, string Message)> {
                AccountInactive, 
                LoyaltyProgramNotActive, 
                ShopNotLinkedToALoyaltyProgram, 
                InvalidInput, 
                MemberNotFound, 
                LoyaltyCardNotFound, 
                CardNotRegistered, 
                MaximumAmountOfCreditsReached, 
                RewardNotFound, 
                TheCardIsAlreadyLinkedToAMember, 
                MemberAlreadyExists, 
                InsufficientCredits, 
                POSTransactionNotFound, 
                ThePOSTransactionIsAlreadyLinkedToACreditReception, 
                TheLinkedTemplateDoesNotContainTheRightReplacementVariable, 
                StagedCreditReceptionNotFound, 
                ShopNotFound,
                CardIsNotActivated
            };
        }

        /// <summary>
        /// Message, Code and StatusCode come from the API's error JSON; StatusCode binds from
        /// "status_code".
        /// </summary>
        public string Message { get; set; }
        public int Code { get; set; }
        [JsonProperty("status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// Looks up Code among the known tuples. FirstOrDefault on value tuples yields (0, null)
        /// when nothing matches, so a null Message means "unknown code". For example, Code 1017
        /// returns "Onvoldoende punten | Insufficient credits.", while Code 9999 returns the
        /// Message sent by the API.
        /// </summary>
        public string GetHumanReadableError()
        {
            var error = _allErrors.FirstOrDefault(x => x.Code.Equals(Code));
            if(error.Message != null)
            {
                return error.Message;
            }
            return Message;
        }
    }
}
