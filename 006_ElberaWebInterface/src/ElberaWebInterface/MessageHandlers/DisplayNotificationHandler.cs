/*
 * Forwards the lines of a display notification to the listener as a new list. Nothing is sent when
 * the message, its display or its line array is null.
 */
namespace CaltaVo.MessageHandlers {
    using System.Collections.Generic;
    using DeviceMessages;
    using Utils;

    public class DisplayNotificationHandler: MessageHandlerBase
    {
        public DisplayNotificationHandler(IEventNotification eventNotification) : base(eventNotification)
        {
        }

        public override bool Process(string message)
        {
            var display = XmlSerializerHelper.Deserialize<DisplayNotification>(message)?.display?.line;

            if (display != null)
            {
                var line = new List<string>(display);
                _eventNotification.DisplayNotification(line);
            }
            // Returns false whether or not any lines were forwarded.
            return false;
        }
    }
}
