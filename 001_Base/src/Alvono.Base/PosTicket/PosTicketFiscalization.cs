using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Result of fiscalizing the ticket: the fiscal identifiers, and the properties to print on the receipt.
    /// </summary>
    public class PosTicketFiscalization : PosTicketObject
    {
        public PosTicketFiscalization() : base(TicketObjectTypes.Fiscalization, "Fiscalization")
        {
        }

        public string FiscalizationId { get; set; }
        public Dictionary<string, string> FiscalProperties { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PrintProperties { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Slovak eKasa fiscalization of the ticket (UID of the registered receipt, or OKP when offline).
    /// </summary>
    public class PosTicketSKFiscalization : PosTicketObject
    {
        public PosTicketSKFiscalization() : base(TicketObjectTypes.SKFiscalization, "SKFiscalization")
        {
        }

        public string UID { get; set; }
        public string OKP { get; set; }
        public string PKP { get; set; }
        public string CashRegisterCode { get; set; }
        public string DIC { get; set; }
        public string ICDPH { get; set; }
        public string ICO { get; set; }
        public int EkasaTicketNumber { get; set; }
    }
}
