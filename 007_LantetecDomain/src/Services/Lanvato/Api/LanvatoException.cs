/*
 * Carries a service Error and takes its message from it, so error must not be null.
 */
using System;

namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class LanvatoException : Exception
    {
        public LanvatoException(Error error) : base(error.Message)
        {
            Error = error;
        }

        public Error Error { get; }
    }
}
