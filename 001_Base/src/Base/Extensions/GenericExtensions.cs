/*
 * Gives every type fluent helpers and a JSON round trip. Serialize, Deserialize and Copy share one
 * settings object, so Copy makes a deep copy by writing an instance to JSON and reading it back as
 * T. Type names are written only where the declared type differs from the runtime type, object
 * references are preserved, and read-only properties are dropped. The other helpers run actions on
 * a value and return it, branch on a bool, or wrap a value in a list or a completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Threading.Tasks;

namespace Alvono.Base.Extensions
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Keeps only properties the serializer can write, so getter-only computed properties are
        /// neither written nor read back.
        /// </summary>
        public class ExcludeCalculatedResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization)
                    .Where(p => p.Writable)
                    .ToList();
            }
        }

        /// <summary>
        /// Replace makes deserialization build fresh collections rather than add to ones a
        /// constructor already filled; IgnoreAndPopulate leaves default-valued members out of the
        /// JSON.
        /// </summary>
        private static readonly JsonSerializerSettings _serializeSettings = new JsonSerializerSettings()
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            ContractResolver = new ExcludeCalculatedResolver(),
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
        };

        /// <summary>
        /// Because read-only properties are skipped, the copy holds only writable state, and any
        /// computed values are recomputed from it.
        /// </summary>
        public static T Copy<T>(this T instance) => Serialize(instance).Deserialize<T>();
        public static string Serialize<T>(this T @this) => JsonConvert.SerializeObject(@this, _serializeSettings);

        /// <summary>
        /// Builds new settings on each call and, unlike Serialize, keeps default-valued members, so
        /// the output can differ from Serialize.
        /// </summary>
        public static string SerializeIndented<T>(this T @this) => JsonConvert.SerializeObject(@this, new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Newtonsoft.Json.Formatting.Indented,
            ContractResolver = new ExcludeCalculatedResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
        });
        public static T Deserialize<T>(this string @this) => JsonConvert.DeserializeObject<T>(@this, _serializeSettings);
        /// <summary>The number a text holds ('.' as decimal separator), or null when it holds none.</summary>
        public static decimal? ToDecimal(this string @this) => decimal.TryParse(@this, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : null;

        public static T Do<T>(this T @this, Action<T> action)
        {
            if (action != null && @this != null) action(@this);
            return @this;
        }

        /// <summary>
        /// Same as the Action overload, but takes a function whose result is discarded.
        /// </summary>
        public static T Do<T, U>(this T @this, Func<T, U> action)
        {
            if (action != null && @this != null) action(@this);
            return @this;
        }
        /// <summary>
        /// Unlike Do, there is no null check: a null action throws.
        /// </summary>
        public static U Map<T, U>(this T @this, Func<T, U> action) => action(@this);
        /// <summary>
        /// Each transformation runs in order on the same instance, which is then returned.
        /// </summary>
        public static T With<T>(this T @this, params Action<T>[] transformations)
        {
            foreach (var transform in transformations) transform(@this);
            return @this;
        }

        public static void On(this bool @this, Action True, Action False)
        {
            if (@this)
                True();
            else
                False();
        }

        /// <summary>
        /// Only the chosen delegate is invoked.
        /// </summary>
        public static T On<T>(this bool @this, Func<T> True, Func<T> False) => @this ? True() : False();

        /// <summary>
        /// Any exception from the action is swallowed; onFail, when given, receives the original
        /// value, and an exception from onFail itself is not caught.
        /// </summary>
        public static void DoSafe<T>(this T @this, Action<T> action, Action<T> onFail = null)
        {
            try { @this.Do(action); }
            catch
            {
                if (onFail != null)
                    onFail(@this);
            }
        }

        /// <summary> return the list representation (item in list) of this</summary>
        public static List<T> ToL<T>(this T @this) => new List<T>() { @this };

        /// <summary>
        /// Wraps the value in an already completed task, for returning a ready result from an
        /// asynchronous signature.
        /// </summary>
        public static Task<T> ToTask<T>(this T @this) => Task.FromResult(@this);
    }
}
