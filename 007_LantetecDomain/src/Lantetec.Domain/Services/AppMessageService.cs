/*
 * Routes app events to registered receivers, each subscribed to its own list of events. Subscribe
 * keeps at most one receiver per concrete type, so a newer instance of the same class replaces the
 * older one. Publish reaches only the binding context of the top modal page, or else the top
 * navigation page, and only if that object is subscribed to the event. PublishAll calls every
 * subscriber whose list contains the event, and Clear empties the registry.
 */
using System;
using Xamarin.Forms;
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using System.Linq;

namespace Lantetec.Domain.Services
{
    public class AppMessageService : IAppMessageService
    {
        private readonly ILogService _logService;

        private readonly Dictionary<IAppMessageReceiver, List<AppEvent>> _subscribers = new Dictionary<IAppMessageReceiver, List<AppEvent>>();

        public AppMessageService(ILogService logService)
        {
            _logService = logService;
        }

        public void Subscribe(IAppMessageReceiver messageReceiver, List<AppEvent> messages)
        {
            // Matching is by runtime type, not by reference, so re-subscribing a second view model
            // of the same class drops the first one's registration.
            var receiver = _subscribers.Keys.FirstOrDefault(x => x.GetType() == messageReceiver.GetType());

            if (receiver != null)
            {
                _subscribers.Remove(receiver);
            }
            _subscribers.Add(messageReceiver, messages);
        }

        public void Publish(AppEvent @event, object data)
        {
            // The modal stack is checked first so that a modal page's view model takes the event
            // before the page beneath it.
            var page = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault()
                ?? Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();

            _logService.Information<AppMessageService>(this, $"Publish {@event} with {data}");

            if (page?.BindingContext is IAppMessageReceiver receiver)
            {
                // When no key matches, FirstOrDefault yields a default pair whose Value is null;
                // the null check below relies on that.
                var subscriberinfo = _subscribers.FirstOrDefault(x => x.Key.Equals(receiver));

                if (subscriberinfo.Value != null && subscriberinfo.Value.Contains(@event))
                {
                    receiver.Handle(@event, data);                    
                }
            }
        }

        public void PublishAll(AppEvent @event, object data)
        {
            _logService.Information<AppMessageService>(this, $"PublishAll {@event} with {data}");

            // Unlike Publish, this ignores which page is showing and calls each subscriber listing
            // the event.
            foreach (var receiver in _subscribers.Where(x => x.Value.Contains(@event)))
            {
                receiver.Key.Handle(@event, data);                                
            }
        }

        public void Clear()
        {
            _subscribers.Clear();
        }

    }
}
