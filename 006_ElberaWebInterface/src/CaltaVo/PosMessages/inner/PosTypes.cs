/*
 * Declares the shared enums and types of the pos message namespace for XmlSerializer.
 */
namespace CaltaVo.PosMessages
{
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // ISO 4217 numeric currency codes; the value is the code, so Enum.TryParse("978") gives Item978.
    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public enum CurrencyType
    {
        [XmlEnum("978")]
        Item978 = 978,
    }

    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public enum LanguageType
    {
        /// <summary>
        /// Written under their member names, so the XML carries de, en, fr or it.
        /// </summary>
        de,
        en,
        fr,
        it,
    }

    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public enum ReceiptType
    {
        /// <summary>
        /// Written as the member names cardholder and merchant.
        /// </summary>
        cardholder,
        merchant,
    }

    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public partial class AcquirerData
    {
    }

    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public partial class CommunicationAddress
    {
    }

    [XmlType(Namespace = "http://www.elbera.com/pos")]
    public partial class InvoiceLineItems
    {
        /// <summary>
        /// Each array item becomes an invoiceLineItem element directly inside the parent, with no
        /// extra wrapper; a null array writes none.
        /// </summary>
        [XmlElement("invoiceLineItem", Form = XmlSchemaForm.Unqualified)]
        public InvoiceLineItem[] invoiceLineItem { get; set; }
    }
}
