// Stand-in for EmbedIO's Web API module (EmbedIO.WebApi, EmbedIO.Routing, EmbedIO.Utilities): routes a request to the
// controller method whose [Route] verb and path match, binds [QueryField] parameters from the query string, and writes
// the method's result through the module's serializer callback. Only the members the project calls.
using System.Reflection;
using EmbedIO.Routing;

namespace EmbedIO.Routing
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(HttpVerbs verb, string route) { Verb = verb; Route = route; }
        public HttpVerbs Verb { get; }
        public string Route { get; }
    }
}

namespace EmbedIO.Utilities
{
    public static class Validate
    {
        public static T NotNull<T>(string argumentName, T value) where T : class
            => value ?? throw new ArgumentNullException(argumentName);
    }
}


namespace EmbedIO.WebApi
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class QueryFieldAttribute : Attribute
    {
    }

    public abstract class WebApiController
    {
        public IHttpContext HttpContext { get; internal set; }
    }

    public class WebApiModule
    {
        private readonly string _baseRoute;
        private readonly Func<IHttpContext, object, Task> _serializer;
        private readonly List<(HttpVerbs Verb, string Path, MethodInfo Method, Func<WebApiController> Factory)> _routes = new();

        internal WebApiModule(string baseRoute, Func<IHttpContext, object, Task> serializer)
        {
            _baseRoute = baseRoute.TrimEnd('/');
            _serializer = serializer;
        }

        public WebApiModule WithController<T>(Func<T> factory) where T : WebApiController
        {
            foreach (var method in typeof(T).GetMethods())
                foreach (var route in method.GetCustomAttributes<RouteAttribute>())
                    _routes.Add((route.Verb, _baseRoute + route.Route, method, factory));
            return this;
        }

        internal async Task<bool> HandleAsync(IHttpContext context)
        {
            var verb = Enum.Parse<HttpVerbs>(context.Request.HttpMethod, true);
            // Paths are compared whole, ignoring case and a trailing slash, so a {name} segment in
            // a route matches only that literal text, while EmbedIO treats it as a placeholder for
            // a route parameter.
            var route = _routes.FirstOrDefault(r => string.Equals(r.Path, context.RequestPath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                                                   && (r.Verb == verb || r.Verb == HttpVerbs.Any));
            if (route.Method == null)
                return false;

            var controller = route.Factory();
            controller.HttpContext = context;
            var args = route.Method.GetParameters().Select(p =>
            {
                var text = context.Request.QueryString[p.Name];
                return text == null ? (p.HasDefaultValue ? p.DefaultValue : null) : System.ComponentModel.TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType).ConvertFromInvariantString(text);
            }).ToArray();

            object result;
            try
            {
                result = route.Method.Invoke(controller, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            if (result is Task task)
            {
                await task.ConfigureAwait(false);
                var resultProperty = task.GetType().GetProperty("Result");
                result = route.Method.ReturnType.IsGenericType ? resultProperty?.GetValue(task) : null;
                if (!route.Method.ReturnType.IsGenericType)
                    return true;
            }
            else if (route.Method.ReturnType == typeof(void))
                return true;

            await _serializer(context, result).ConfigureAwait(false);
            return true;
        }
    }
}
