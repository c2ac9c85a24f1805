/*
 * Declares app-event messaging where receivers subscribe to listed events and publishers send
 * events with data.
 */
using System.Collections.Generic;
using Lantetec.Domain.Enums;

namespace Lantetec.Domain.Interfaces
{
    public interface IAppMessageService
    {
        void Subscribe(IAppMessageReceiver messageReceiver, List<AppEvent> messages);
        void Publish(AppEvent @event, object data);
        /// <summary>
        /// Data is optional here, unlike in Publish.
        /// </summary>
        void PublishAll(AppEvent @event, object data = null);

        void Clear();
    }
}
