/*
 * Attaches company, device and logged-in user details from the shared global state to every
 * Serilog event as it is written, so callers don't have to add them. The values are read again for
 * each event, so they follow changes to the state over time.
 */
using Serilog.Core;
using Serilog.Events;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class CustomLogEnricher : ILogEventEnricher
    {
        readonly IGlobalState _globalState;

        public CustomLogEnricher(IGlobalState globalState)
        {
            _globalState = globalState;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // With no global state, nothing is added and the event passes through unchanged.
            if (_globalState != null)
            {
                AddPropertyIfNotNull(logEvent, propertyFactory, "CompanyId", _globalState.CompanyId.ToString());
                AddPropertyIfNotNull(logEvent, propertyFactory, "CompanyName", _globalState.CompanyName);

                AddPropertyIfNotNull(logEvent, propertyFactory, "DeviceId", _globalState.DeviceId.ToString());
                AddPropertyIfNotNull(logEvent, propertyFactory, "DeviceName", _globalState.DeviceName);

                if (_globalState.LoggedUser != null)
                {
                    AddPropertyIfNotNull(logEvent, propertyFactory, "UserId", _globalState.LoggedUser.Id.ToString());
                    AddPropertyIfNotNull(logEvent, propertyFactory, "UserName", _globalState.LoggedUser.Name);
                }
            }
        }

        void AddPropertyIfNotNull(LogEvent logEvent, ILogEventPropertyFactory propertyFactory, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
            {
                // AddPropertyIfAbsent keeps any property of the same name already on the event, so
                // a caller-supplied UserId wins over the one from the state.
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(name, value));
            }
        }
    }
}
