/*
 * An HTTP handler whose certificate callback accepts a server only when the TLS handshake reported
 * no policy errors; a name mismatch, an untrusted chain or a missing certificate makes the request
 * fail.
 */
using System.Net.Http;

namespace Lantetec.Domain.Services
{
    public class HttpClientHandlerCustomValidation : HttpClientHandler
    {
        public HttpClientHandlerCustomValidation()
        {
            ServerCertificateCustomValidationCallback = ValidateServerCertficate;
        }

        static bool ValidateServerCertficate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
