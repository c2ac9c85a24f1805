/*
 * Records the last processed transaction key per processor name and company.
 */
namespace Lantetec.Ticketstorage
{
    public class TransactionProcessorState
    {
        public string ProcessorName { get; set; }
        public long LastProcessedKey { get; set; }
        public int CompanyId { get; set; }
    }
}
