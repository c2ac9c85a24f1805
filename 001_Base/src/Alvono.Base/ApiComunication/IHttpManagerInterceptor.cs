using System.Net;
using System.Threading.Tasks;

namespace Alvono.Base.Base.ApiComunication
{
    /// <summary>
    /// Gets every answer of a server that is not a success; returns whether the caller goes on.
    /// </summary>
    public interface IHttpManagerInterceptor
    {
        Task<bool> HandleNotSuccessStatusCodeAsync(HttpStatusCode statusCode, string url);
    }
}
