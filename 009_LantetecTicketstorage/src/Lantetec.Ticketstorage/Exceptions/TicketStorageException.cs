/*
 * Exception type that carries only a message, for ticket storage failures.
 */
using System;

namespace Lantetec.Ticketstorage.Exceptions
{
    public class TicketStorageException : Exception
    {
        public TicketStorageException(string message) : base(message)
        {
        }
    }
}
