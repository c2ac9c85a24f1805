using System.Collections.Generic;
using System.Linq;

namespace Alvono.Forms.ActionHandlers
{
    /// <summary>The screens (panels) whose actions handlers can take part in, before and after the screen's own work.</summary>
    public enum Panel
    {
        PaymentTypes,
    }

    /// <summary>What a panel's action runs on: the panel and its parameters (an anonymous object: Sale, Open, ...).</summary>
    public class ActionContext
    {
        public Panel Action { get; set; }
        public object Parameters { get; set; }
    }

    public static class Defaults
    {
        public static class ParameterKeys
        {
            public const string Result = "Result";
        }
    }

    /// <summary>What one handler answered for a panel's action: named values.</summary>
    public class ActionContextHandlerResult
    {
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

        public T GetParameterValue<T>(string key) => Parameters.TryGetValue(key, out var value) && value is T typed ? typed : default;
    }

    /// <summary>The answers of the handlers of a panel's action, in their order; none when no handler takes part.</summary>
    public class ActionContextResult
    {
        public List<ActionContextHandlerResult> Results { get; } = new List<ActionContextHandlerResult>();

        public ActionContextHandlerResult FirstResult => Results.FirstOrDefault();

        /// <summary>The first handler's result value, else <paramref name="defaultValue"/> (what the panel computed itself).</summary>
        public T GetFirstResult<T>(T defaultValue) => FirstResult != null && FirstResult.Parameters.TryGetValue(Defaults.ParameterKeys.Result, out var value) && value is T typed ? typed : defaultValue;
    }

    /// <summary>A value that may be missing.</summary>
    public readonly struct Option<T>
    {
        private Option(T value)
        {
            Value = value;
            HasValue = value != null;
        }

        public T Value { get; }
        public bool HasValue { get; }

        public static Option<T> Some(T value) => new Option<T>(value);
        public static Option<T> None() => default;
    }
}
