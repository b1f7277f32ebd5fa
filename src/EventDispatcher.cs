using System.Collections.Generic;

public class EventDispatcher : IEventDispatcher{
    private List<EventHandlerConnector> eventListeners = new List<EventHandlerConnector>();

    public void dispatchEvent(string eventType) {
        List<eventHandler> handlers = new List<eventHandler>(getItemByKey(eventType).get());
        // Handlers run in registration order over a copy of the list, so one that removes itself
        // does not make the next one be skipped. One added during dispatch runs on the next one.
        for(int i=0; i<handlers.Count; i++) {
            handlers[i].Invoke(this);
        }
    }

    public void addEventListener(string eventType, eventHandler handler) {
        getItemByKey(eventType).add(handler);
    }

    public void removeEventListener(string eventType, eventHandler handler) {
        getItemByKey(eventType).remove(handler);
    }

    /// <summary>
    /// Lookup is linear. Any lookup, including dispatch or remove for an unknown type, creates and
    /// keeps an empty entry.
    /// </summary>
    private EventHandlerConnector getItemByKey(string key) {
        for(int i=0; i<eventListeners.Count; i++) {
            if(eventListeners[i].key==key) {
                return eventListeners[i];
            }
        }
        EventHandlerConnector eventHandler = new EventHandlerConnector(key);
        eventListeners.Add(eventHandler);

        return eventHandler;
    }
}
