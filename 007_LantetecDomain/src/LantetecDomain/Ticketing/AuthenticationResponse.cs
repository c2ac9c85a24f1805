/*
 * Plain data holder pairing a token string with an integer expiration time; it has no logic of its
 * own.
 */
using System;

namespace Lantetec.Domain.Ticketing
{
    class AuthenticationResponse
    {
        public String Token { get; set; }
        public int ExpirationTime { get; set; }
    }
}
