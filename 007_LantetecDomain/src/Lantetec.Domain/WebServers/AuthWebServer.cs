/*
 * Serves the shared Web API under "/auth" on loopback port 8087 only.
 */
namespace Lantetec.Domain.WebServers {
    public class AuthWebServer : EmbedIOWebServer
    {
        public override string[] UrlPrefixes => new[]
        {
            "http://127.0.0.1:8087",
        };

        protected override string Prefix => "/auth";
    }
}
