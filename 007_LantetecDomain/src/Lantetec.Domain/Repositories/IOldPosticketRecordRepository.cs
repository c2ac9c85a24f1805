namespace Lantetec.Domain.Repositories
{
    /// <summary>
    /// The PosTicket records that older versions kept in the main database: the same queries as on the PosTicket records database.
    /// </summary>
    public interface IOldPosticketRecordRepository : IPosTicketRecordRepository
    {
    }
}
