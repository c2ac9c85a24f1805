// Stand-in for EmbedIO's WebServer (not served by the registry): a web server over System.Net.HttpListener that hands
// each request to its Web API modules (EmbedIO.WebApi), or a web socket request to the web socket module at its path
// (EmbedIO.WebSockets), and answers 404 when none takes it. Only the members the project calls.
using System.Net;
using System.Text;
using EmbedIO.WebApi;
using EmbedIO.WebSockets;
using Swan.Logging;

namespace EmbedIO
{
    public enum HttpVerbs { Any, Delete, Get, Head, Options, Patch, Post, Put }

    public enum HttpListenerMode { EmbedIO, Microsoft }

    public enum WebServerState { Created, Loading, Listening, Stopped }

    public class WebServerStateChangedEventArgs : EventArgs
    {
        public WebServerStateChangedEventArgs(WebServerState oldState, WebServerState newState) { OldState = oldState; NewState = newState; }
        public WebServerState OldState { get; }
        public WebServerState NewState { get; }
    }

    public class WebServerOptions
    {
        internal string[] UrlPrefixes = Array.Empty<string>();
        public WebServerOptions WithUrlPrefixes(params string[] urlPrefixes) { UrlPrefixes = urlPrefixes; return this; }
        /// <summary>
        /// The mode is ignored: this stub always serves through System.Net.HttpListener, while
        /// EmbedIO picks its own listener for HttpListenerMode.EmbedIO.
        /// </summary>
        public WebServerOptions WithMode(HttpListenerMode mode) => this;
    }

    public interface IHttpException
    {
        int StatusCode { get; }
        string Message { get; }
    }

    public class HttpException : Exception, IHttpException
    {
        public HttpException(int statusCode, string message) : base(message) { StatusCode = statusCode; }
        public int StatusCode { get; }
    }

    public interface IHttpResponse
    {
        string ContentType { get; set; }
        int StatusCode { get; set; }
    }

    public interface IHttpContext
    {
        string RequestPath { get; }
        HttpListenerRequest Request { get; }
        IHttpResponse Response { get; }
        TextWriter OpenResponseText(Encoding encoding, bool bufferResponse, bool preferCompression);
        Task<string> GetRequestBodyAsStringAsync();
    }

    internal class HttpContextImpl : IHttpContext, IHttpResponse
    {
        private readonly HttpListenerContext _context;
        public HttpContextImpl(HttpListenerContext context) { _context = context; }
        public HttpListenerContext ListenerContext => _context;
        public string RequestPath => _context.Request.Url.AbsolutePath;
        public HttpListenerRequest Request => _context.Request;
        public IHttpResponse Response => this;
        public string ContentType { get => _context.Response.ContentType; set => _context.Response.ContentType = value; }
        public int StatusCode { get => _context.Response.StatusCode; set => _context.Response.StatusCode = value; }
        /// <summary>
        /// bufferResponse and preferCompression are ignored, so text goes uncompressed straight to
        /// the response stream, where EmbedIO can buffer and compress it.
        /// </summary>
        public TextWriter OpenResponseText(Encoding encoding, bool bufferResponse, bool preferCompression)
            => new StreamWriter(_context.Response.OutputStream, encoding, 1024, leaveOpen: true);
        public async Task<string> GetRequestBodyAsStringAsync()
        {
            using var reader = new StreamReader(_context.Request.InputStream, _context.Request.ContentEncoding ?? Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }
        public void Close() => _context.Response.Close();
    }

    public class WebServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<WebApiModule> _modules = new List<WebApiModule>();
        private readonly List<WebSocketModule> _webSocketModules = new List<WebSocketModule>();
        /// <summary>
        /// With no handler set, an error answer carries only its status code and an empty body,
        /// unlike EmbedIO, whose default handlers send an HTML error page.
        /// </summary>
        private Func<IHttpContext, Exception, Task> _onUnhandled = (c, e) => Task.CompletedTask;
        private Func<IHttpContext, IHttpException, Task> _onHttpException = (c, e) => Task.CompletedTask;
        private WebServerState _state = WebServerState.Created;

        public WebServer(Func<WebServerOptions, WebServerOptions> configure)
        {
            foreach (var prefix in configure(new WebServerOptions()).UrlPrefixes)
                _listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
        }

        public event EventHandler<WebServerStateChangedEventArgs> StateChanged;

        public WebServerState State
        {
            get => _state;
            private set { var old = _state; _state = value; StateChanged?.Invoke(this, new WebServerStateChangedEventArgs(old, value)); }
        }

        public WebServer HandleUnhandledException(Func<IHttpContext, Exception, Task> handler) { _onUnhandled = handler; return this; }

        public WebServer HandleHttpException(Func<IHttpContext, IHttpException, Task> handler) { _onHttpException = handler; return this; }

        /// <summary>
        /// Adds no session manager here, so requests have no sessions, while in EmbedIO this
        /// registers a local session manager.
        /// </summary>
        public WebServer WithLocalSessionManager() => this;

        public WebServer WithWebApi(string baseRoute, Func<IHttpContext, object, Task> serializer, Action<WebApiModule> configure)
        {
            var module = new WebApiModule(baseRoute, serializer);
            configure(module);
            _modules.Add(module);
            return this;
        }

        public WebServer WithModule(WebSocketModule module) { _webSocketModules.Add(module); return this; }

        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            State = WebServerState.Loading;
            try
            {
                _listener.Start();
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                State = WebServerState.Stopped;
                return;
            }
            State = WebServerState.Listening;
            while (_listener.IsListening && !cancellationToken.IsCancellationRequested)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { break; }
                _ = Task.Run(() => HandleAsync(new HttpContextImpl(context)));
            }
            State = WebServerState.Stopped;
        }

        private async Task HandleAsync(HttpContextImpl context)
        {
            try
            {
                Logger.Log($"{context.Request.HttpMethod} {context.RequestPath}");
                var webSocketModule = _webSocketModules.FirstOrDefault(m => context.Request.IsWebSocketRequest && m.UrlPath == context.RequestPath);
                if (webSocketModule != null)
                {
                    await webSocketModule.AcceptAsync(context.ListenerContext).ConfigureAwait(false);
                    return;
                }
                var handled = false;
                foreach (var module in _modules)
                    if (handled = await module.HandleAsync(context).ConfigureAwait(false))
                        break;
                if (!handled)
                    throw new HttpException(404, $"No route for {context.Request.HttpMethod} {context.RequestPath}");
            }
            catch (HttpException ex)
            {
                context.StatusCode = ex.StatusCode;
                await _onHttpException(context, ex).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                context.StatusCode = 500;
                await _onUnhandled(context, ex).ConfigureAwait(false);
            }
            finally
            {
                try { context.Close(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }
}
