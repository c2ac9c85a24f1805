/*
 * Request and response shapes for a point-of-sale fiscal service. A request pairs a transaction
 * header with its payload held as a string. Responses report success or an error message, and
 * report responses carry an X and a Z balance report.
 */
using Serilog;
using System.ServiceModel;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.Services
{
    class Srv4PosRequest
    {
        public Srv4PosTransactionHeader transactionHeader { get; set; }
        public string jsonData { get; set; }
    }

    public class Srv4PosResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Starts at -1 unless set, unlike GetReportResponse.FiscalJournalId, which starts at 0.
        /// </summary>
        public int FiscalJournalId { get; set; } = -1;
        public string ControlCode { get; set; }
        public string ControlUnitSerialNumber { get; set; }
        public string OrganizationNumber { get; set; }

    }

    public class Srv4PosGetReportRequest
    {
        /// <summary>
        /// Both filters are nullable, so either can be left unset.
        /// </summary>
        public int? ShiftId { get; set; }
        public int? EmployeeId { get; set; }
    }

    public class GetReportResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int FiscalJournalId { get; set; }
        public Alvono.Base.PosTicket.TicketingSWEBalanceReport XReport { get; set; }
        public Alvono.Base.PosTicket.TicketingSWEBalanceReport ZReport { get; set; }

    }
}
