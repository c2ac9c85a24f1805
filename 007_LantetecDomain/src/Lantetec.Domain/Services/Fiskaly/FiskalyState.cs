/*
 * Serializes to a single "state" JSON property and is used as the body of TSS state changes. The
 * factories build the UNINITIALIZED, INITIALIZED and DISABLED bodies, and the constants also serve
 * for comparing state strings a TSS reports.
 */
using Newtonsoft.Json;

namespace Lantetec.Domain.Services.Fiskaly
{
    public class FiskalyState
    {
        public const string UninitializedState = "UNINITIALIZED";
        public const string InitializedState = "INITIALIZED";
        /// <summary>
        /// No factory builds this state; it names a state an existing TSS can report, which
        /// InitAsync moves on to UNINITIALIZED.
        /// </summary>
        public const string CreatedState = "CREATED";
        public const string DisabledState = "DISABLED";

        [JsonProperty("state")]
        public string State { get; set; }

        public static FiskalyState Uninitialized()
        {
            return new FiskalyState { State = UninitializedState };
        }

        public static FiskalyState Initialized()
        {
            return new FiskalyState { State = InitializedState };
        }

        public static FiskalyState Disabled()
        {
            return new FiskalyState { State = DisabledState };
        }
    }
}
