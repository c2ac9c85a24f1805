/*
 * Joins the Message of an exception and of each inner exception, outermost first, into one string
 * with no separator between them.
 */
using System;


namespace Lantetec.Domain.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GetAllMessages(this Exception exp)
        {
            string retVal = string.Empty;
            var currentEx = exp;
            // The loop body runs at least once, so calling this on a null exception throws when
            // Message is read.
            do
            {
                retVal += string.IsNullOrEmpty(currentEx.Message) ? string.Empty : currentEx.Message;
                currentEx = currentEx.InnerException;
            }
            while (currentEx != null);

            return retVal;
        }
    }
}
