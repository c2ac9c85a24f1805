/*
 * Sends JSON requests through one shared HttpClient and turns the answers into strings, typed
 * objects or bytes. Every string and typed call goes through the private SendAsync, which strips a
 * leading '/' from the resource, serializes the body and reads the answer as text. An answer that
 * is not a success goes to the interceptor, if one is set. Then the call either throws or returns
 * null, which the typed overloads turn into default(T). Headers set here land on the client's
 * DefaultRequestHeaders, so they go with every later request.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Base.Base.ApiComunication;
using Newtonsoft.Json;

namespace Alvono.Base.ApiComunication
{
    /// <summary>
    /// JSON over HTTP to a server (the back office, another till): resources relative to the base address,
    /// headers kept per client, answers that are not a success handed to the interceptor.
    /// </summary>
    public class HttpManager : IDisposable
    {
        /// <summary>
        /// Owned by this instance: Dispose disposes it, even when it was passed into the
        /// constructor.
        /// </summary>
        private readonly HttpClient _client;
        /// <summary>
        /// May stay null; then every answer that is not a success counts as "go on".
        /// </summary>
        private IHttpManagerInterceptor _interceptor;

        public HttpManager(HttpClient client)
        {
            _client = client;
        }

        public HttpManager(string url) : this(new HttpClient { BaseAddress = new Uri(url) })
        {
        }

        public Uri BaseAddress => _client.BaseAddress;

        public HttpRequestHeaders DefaultRequestHeaders => _client.DefaultRequestHeaders;

        public TimeSpan Timeout
        {
            get => _client.Timeout;
            set => _client.Timeout = value;
        }

        public void SetInterceptor(IHttpManagerInterceptor interceptor)
        {
            _interceptor = interceptor;
        }

        /// <summary>
        /// Remove comes first because TryAddWithoutValidation would add a second value to an
        /// existing header. A null value is sent as an empty header.
        /// </summary>
        public void AddOrUpdateHeader(string name, string value)
        {
            _client.DefaultRequestHeaders.Remove(name);
            _client.DefaultRequestHeaders.TryAddWithoutValidation(name, value ?? string.Empty);
        }

        /// <summary>A resource relative to the base address (a leading '/' would drop the base path).</summary>
        public string NormalizeResource(string resource) => resource.TrimStart('/');

        /// <summary>
        /// A failed call that is not thrown returns a null body, so T comes back as default, the
        /// same as an empty success body.
        /// </summary>
        public async Task<T> GetAsync<T>(string resource, bool throwOnError = false)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Get, resource, null, throwOnError));
        }

        /// <summary>
        /// Never throws on its own. It returns null when the interceptor lets a failure go on.
        /// </summary>
        public Task<string> GetAsync(string resource)
        {
            return SendAsync(HttpMethod.Get, resource, null, false);
        }

        /// <summary>
        /// Same GET as GetAsync(string), but it throws on every answer that is not a success.
        /// </summary>
        public Task<string> GetStringAsync(string resource)
        {
            return SendAsync(HttpMethod.Get, resource, null, true);
        }

        public Task<string> PostAsync(string resource, object content)
        {
            return SendAsync(HttpMethod.Post, resource, content, true);
        }

        public async Task<TOut> PostAsync<TOut>(string resource, object content, bool throwOnError = false)
        {
            return Deserialize<TOut>(await SendAsync(HttpMethod.Post, resource, content, throwOnError));
        }

        /// <summary>
        /// With asJson false the content's ToString() is sent as is, still labelled
        /// application/json.
        /// </summary>
        public async Task<TOut> PostAsync<TIn, TOut>(string resource, TIn content, bool throwOnError = false, bool asJson = true)
        {
            return Deserialize<TOut>(await SendAsync(HttpMethod.Post, resource, content, throwOnError, asJson));
        }

        /// <summary>
        /// The answer body is read but thrown away.
        /// </summary>
        public Task PutAsync<T>(string resource, T content, bool throwOnError = false)
        {
            return SendAsync(HttpMethod.Put, resource, content, throwOnError);
        }

        /// <summary>Posts a body that is already JSON and returns the answer's bytes (a document the server made); throws when it is not a success.</summary>
        public async Task<byte[]> PostAsyncWithByteArray(string resource, string content)
        {
            // Bypasses SendAsync, so the interceptor never sees this failure;
            // EnsureSuccessStatusCode throws instead.
            using var response = await _client.PostAsync(NormalizeResource(resource), new StringContent(content, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// Raw pass-through: no resource normalization, no interceptor. The caller owns and must
        /// dispose the response.
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token = default)
        {
            return _client.SendAsync(request, token);
        }

        private async Task<string> SendAsync(HttpMethod method, string resource, object content, bool throwOnError, bool asJson = true)
        {
            using var request = new HttpRequestMessage(method, NormalizeResource(resource));
            if (content != null)
            {
                request.Content = new StringContent(asJson ? JsonConvert.SerializeObject(content) : content.ToString(), Encoding.UTF8, "application/json");
            }

            using var response = await _client.SendAsync(request);
            // The body is read before the status check so a failure's body can go into the
            // exception message.
            var body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return body;
            }

            // The interceptor runs even when throwOnError is set. Its answer only decides the
            // outcome when throwOnError is false.
            var goOn = _interceptor == null || await _interceptor.HandleNotSuccessStatusCodeAsync(response.StatusCode, request.RequestUri?.ToString());
            if (throwOnError || !goOn)
            {
                // Message example: "404 Not Found from items/5: {...}". It carries the resource as
                // the caller passed it, not the normalized one.
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase} from {resource}: {body}", null, response.StatusCode);
            }

            return null;
        }

        private static T Deserialize<T>(string body)
        {
            return string.IsNullOrEmpty(body) ? default : JsonConvert.DeserializeObject<T>(body);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
