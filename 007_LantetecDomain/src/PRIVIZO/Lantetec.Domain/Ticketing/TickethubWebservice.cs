/*
 * Calls a remote HTTP service at the base URL held in the global state, logging in with the device
 * name when needed and reusing the bearer token. Each public method passes a request-building
 * delegate to Call. Call sends the request if a token is already set. If there is no token or the
 * reply is 401, it logs in, stores the token in the client's default headers and sends the same
 * request once more. Call yields null when the login or the final reply has no success status; the
 * bool methods turn that into false and the typed ones into default. The one HttpClient belongs to
 * this object and is released in Dispose.
 */
using Alvono.Forms.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using System.Runtime.CompilerServices;

namespace Lantetec.Domain.Ticketing
{
    public class TickethubWebservice : IDisposable
    {
        /// <summary>
        /// Shared by every call, so the Authorization header set after login stays in place for
        /// later requests.
        /// </summary>
        protected readonly HttpClient _httpClient = new HttpClient();
        protected readonly IGlobalState _globalState;
        private readonly ILogService _logService;

        public TickethubWebservice(IGlobalState globalState, ILogService logService)
        {
            _globalState = globalState;
            _logService = logService;
        }

        public Task<TResponse> GetWithAuthentification<TResponse>(string url)
        {
            return CallWithResult<TResponse>(async client => await client.GetAsync(_globalState.CapacityServiceUrl + url));
        }

        public async Task<bool> GetWithAuthentification(string url)
        {
            var response = await Call(async client => await client.GetAsync(_globalState.CapacityServiceUrl + url));
            return response != null;
        }

        public async Task<bool> PostWithAuthentification<TRequest>(string url, TRequest request)
        {
            var response = await Call(async client => await client.PostAsJsonAsync(_globalState.CapacityServiceUrl + url, request));
            return response != null;
        }

        public Task<TResponse> PostWithAuthentification<TRequest, TResponse>(string url, TRequest request)
        {
            return CallWithResult<TResponse>(async client => await client.PostAsJsonAsync(_globalState.CapacityServiceUrl + url, request));
        }
       
        protected async Task<T> CallWithResult<T>(Func<HttpClient, Task<HttpResponseMessage>> action)
        {
            HttpResponseMessage response = await Call(action);
            if (response == null)
            {
                // A failed call returns default, which is null for reference types, so callers
                // can't tell a failure from a genuine empty result.
                return default;
            }
            return await response.Content.ReadAsAsync<T>();
        }

        protected async Task<HttpResponseMessage> Call(Func<HttpClient, Task<HttpResponseMessage>> action)
        {
            HttpResponseMessage response = null;

            // If default headers aren't set then the action isn't gonna work
            if (_httpClient.DefaultRequestHeaders.Authorization != null)
            {
                response = await action.Invoke(_httpClient);
            }

            // A null response here means the request was never sent because no token had been set
            // yet.
            if (response == null || response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The device name goes in as both arguments of the login request. The original
                // request is resent only once, so a second 401 fails the check further down.
                response = await _httpClient.PostAsJsonAsync($"{_globalState.CapacityServiceUrl}/authentication/login", new AuthenticationRequest(_globalState.DeviceName, _globalState.DeviceName));
                if (!ValidateResponse(response))
                {
                    return null;
                }
                var authenticationResponse = await response.Content.ReadAsAsync<AuthenticationResponse>();
                // Kept on the client's default headers, so each later request carries it until a
                // 401 triggers another login.
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authenticationResponse.Token);

                response = await action.Invoke(_httpClient);
            }

            if (!ValidateResponse(response))
            {
                return null;
            }

            return response;
        }

        protected bool ValidateResponse(HttpResponseMessage response, [CallerMemberName] string method = null)
        {
            // method defaults to the caller's name through CallerMemberName, so these warnings
            // name Call.
            if (!response.IsSuccessStatusCode)
            {
                _logService.Warning(this, $"API returned {response.StatusCode}", method);
                return false;
            }
            return true;
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
