using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    ///     Keep track of the PosTicketProcessors LastPosTicketRecordId
    ///     which will be used to start looking for new PosTicketRecords.
    /// </summary>
    public class PosTicketProcessorState
    {
        /// <summary>
        /// One row per processor, keyed by its name.
        /// </summary>
        [PrimaryKey]
        public string ProcessorName { get; set; }
        public int LastPosTicketRecordId { get; set; }

    }
}
